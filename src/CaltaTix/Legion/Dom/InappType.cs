namespace CaltaTix.Legion.Dom
{
    /// <summary>
    /// What an in-app purchase gives: soft or hard currency, or a special offer.
    /// </summary>
    public enum InappType
    {
        Soft,
        Hard,
        Offer
    }
}
