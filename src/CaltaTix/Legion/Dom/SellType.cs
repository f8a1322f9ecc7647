namespace CaltaTix.Legion.Dom
{
    /// <summary>
    /// Where an item can be got: bought in the shop, only won from chests, or never sold.
    /// </summary>
    public enum SellType
    {
        Shop,
        Chest,
        Never
    }
}
