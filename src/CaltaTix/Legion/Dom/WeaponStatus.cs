namespace CaltaTix.Legion.Dom
{
    /// <summary>
    /// Rarity of a weapon or gadget, sent by the server as a number. NONE marks an item without its
    /// own status; the shop decides one for it.
    /// </summary>
    public enum WeaponStatus
    {
        NONE,
        STANDART,
        PREMIUM,
        LEGENDARY,
        DEFAULT
    }
}
