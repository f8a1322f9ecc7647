/*
 * Room events; only UnexpectedError is pinned at 0, and the rest count on from it up to BombAction
 * at 22, so inserting a member shifts every later value.
 */
namespace CaltaTix.Legion.Quark
{
    public enum RoomEvent
    {
        UnexpectedError = 0,
        StateToWait,
        StateToRunning,
        StateToReset,
        GameFinished,
        RoundFinished,
        StartRound,
        PlayerJoined,
        PlayerLeft,
        PlayerKill,
        RoomData,
        RoomFinalStatistics,
        PlayerRespawn,
        RespawnAllowed,
        Disconnected,
        PlayerUsedItem,
        PlayerChangedTeam,
        TotalRespawn,
        RoomCreate,
        RoomLoaded,
        DroppedChests,
        PlayerCheatDisconnect,
        BombAction,
    }
}
