namespace CaltaTix.Legion.Quark
{
    /// <summary>
    /// Reason of a complaint about a room player, sent as a number with "RoomUserAbuse".
    /// </summary>
    public enum AbuseTypes
    {
    }
}
