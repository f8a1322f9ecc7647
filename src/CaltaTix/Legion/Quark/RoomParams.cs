/*
 * Describes a room's settings: map, round length, player cap, visibility, manual shooting,
 * hardcore, map rotation, knife-only and bomb mode with its timer. Values come either from JSON
 * through the parameterless constructor or from the full constructor; every setter is private, so
 * they stay fixed after that.
 */
using ExitGames.Client.Photon;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Quark
{
    public class RoomParams
    {
        public RoomParams()
        {
        }

        /// <summary>
        /// Calls the empty constructor first, then sets every field. bombSeconds defaults to
        /// BOMB_DEFAULT_TIMER_SECONDS when omitted, even if bombMode is false.
        /// </summary>
        public RoomParams(int mapId, int maxRoundTime, int maxPlayers, bool isVisible, bool isManualShoot,
            bool isHardcoreMode, bool isAutoChangeMap, bool isOnlyKnife, bool bombMode, int bombSeconds = BOMB_DEFAULT_TIMER_SECONDS)
            : this()
        {
            MapId = mapId;
            MaxRoundTime = maxRoundTime;
            MaxUsersCount = maxPlayers;
            IsVisible = isVisible;
            IsManualShoot = isManualShoot;
            IsHardcoreMode = isHardcoreMode;
            IsAutoChangeMap = isAutoChangeMap;
            IsOnlyKnife = isOnlyKnife;
            BombMode = bombMode;
            BombSeconds = bombSeconds;
        }

        /// <summary>
        /// A const, so its value is compiled into callers that use it, including the default
        /// argument above.
        /// </summary>
        public const int BOMB_DEFAULT_TIMER_SECONDS = 30;

        [JsonFieldName("map_id")]
        public int MapId { get; private set; }

        [JsonFieldName("round_seconds")]
        public int MaxRoundTime { get; private set; }

        [JsonFieldName("hardcore")]
        public bool IsHardcoreMode { get; private set; }

        [JsonFieldName("handshoot")]
        public bool IsManualShoot { get; private set; }

        [JsonFieldName("public")]
        public bool IsVisible { get; private set; }

        [JsonFieldName("map_changable")]
        public bool IsAutoChangeMap { get; private set; }

        [JsonFieldName("knife_only")]
        public bool IsOnlyKnife { get; private set; }

        /// <summary>
        /// The optional keys keep their defaults when absent: a player cap of 0, bomb mode off and
        /// bomb timer 0. The constructor's 30-second default does not apply on this path.
        /// </summary>
        [JsonFieldName("max_users_count", IsOptional = true)]
        public int MaxUsersCount { get; private set; }

        [JsonFieldName("bomb", IsOptional = true)]
        public bool BombMode { get; private set; }

        [JsonFieldName("bomb_seconds", IsOptional = true)]
        public int BombSeconds { get; private set; }
    }
}
