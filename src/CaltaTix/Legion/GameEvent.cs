namespace CaltaTix.Legion
{
    /// <summary>
    /// Seasonal event the server runs; None when there is none.
    /// </summary>
    public enum GameEvent
    {
        None
    }
}
