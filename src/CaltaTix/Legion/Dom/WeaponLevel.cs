namespace CaltaTix.Legion.Dom
{
    /// <summary>
    /// Values of WeaponTemplate.Level (an int on the wire).
    /// </summary>
    public static class WeaponLevel
    {
        public const int Legendary = 3;
    }
}
