namespace CaltaTix.Legion.Dom
{
    /// <summary>
    /// State of a chest tile in the chest menu.
    /// </summary>
    public enum ChestStatus
    {
        NONE,
        NOTINITIALIZED,
        DISABLED,
        ENABLED,
        OPENPROGRESS,
        READY
    }
}
