namespace CaltaTix.Legion.Dom
{
    /// <summary>
    /// Chance of good rewards in a chest, from low to best.
    /// </summary>
    public enum DropRate
    {
        Low,
        Medium,
        High,
        Best
    }
}
