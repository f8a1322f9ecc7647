namespace CaltaTix.Legion.Dom
{
    /// <summary>
    /// Kind of a personal customization item.
    /// </summary>
    public enum PersonalItemType
    {
        CUSTOMIZE_ITEM,
        ARMOR_ITEM
    }
}
