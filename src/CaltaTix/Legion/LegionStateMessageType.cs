namespace CaltaTix.Legion
{
    /// <summary>
    /// A note left for a state by the code that leaves it, shown once that state is reached
    /// (e.g. why the player came back to the main menu).
    /// </summary>
    public enum LegionStateMessageType
    {
        DISCONNECT_FROM_PHOTON,
        KICKED_BY_ACTION_TIME_OUT,
        KICKED_BY_ANTICHEAT
    }
}
