/*
 * Holds the full state of one room as read from the server's JSON, with each property bound to a
 * key by JsonFieldName. Most properties have private setters. Status and Scores can also be
 * changed after loading.
 */
using System.Collections.Generic;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Quark
{
    /// <summary>
    /// Full room information
    /// </summary>
    public class QuarkRoom
    {
        [JsonFieldName("id")]
        public int Id { get; private set; }
        [JsonFieldName("room_type")]
        public QuarkRoomType RoomType { get; private set; }
        [JsonFieldName("room_logic")]
        public QuarkRoomLogic RoomLogic { get; private set; }
        [JsonFieldName("users")]
        public Dictionary<int,QuarkRoomPlayer> Players { get; private set; }
        [JsonFieldName("state")]
        public QuarkRoomState Status { get; set; }
        [JsonFieldName("current_second")]
        public int TimeElaplsedOnArrival { get; private set; }
        [JsonFieldName("respawn_seconds")]
        public int MaxIntermissionTime { get; private set; }
        [JsonFieldName("is_team_required")]
        public bool IsTeamsRequired { get; private set; }
        /// <summary>
        /// Read from the room_type_data key as a list of ints. Its public setter lets code outside
        /// the class replace it.
        /// </summary>
        [JsonFieldName("room_type_data")]
        public List<int> Scores { get; set; }
        [JsonFieldName("custom")] // JSON "custom": false,
        public bool IsCustom { get; private set; }
        [JsonFieldName("settings")]
        public RoomParams Params { get; private set; }
    }
}
