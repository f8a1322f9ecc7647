namespace CaltaTix.Legion.Dom
{
    /// <summary>
    /// Which list a chest comes from: the profile's limited or unlimited chests, the daily free
    /// chest or the advertising chest.
    /// </summary>
    public enum ChestLimitedType
    {
        Limited,
        Unlimited,
        Daily,
        Ads
    }
}
