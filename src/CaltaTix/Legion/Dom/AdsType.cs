namespace CaltaTix.Legion.Dom
{
    /// <summary>
    /// What an advert that Quark asks for (ShowAdvert's "url_type") pays out: gold, started by
    /// AdvertStart, or the advertising chest, started by AdvertChestStart.
    /// </summary>
    public enum AdsType
    {
        Gold,
        Chest
    }
}
