namespace CaltaTix.Legion.Dom
{
    /// <summary>
    /// Kind of a chest template. FREE is the daily chest and ADS the advertising chest; their
    /// values are the types sent when opening those chests for free.
    /// </summary>
    public enum ChestType
    {
        FREE,
        BATTLE,
        BATTLEEPICBATTLE,
        GOLD,
        ADS
    }
}
