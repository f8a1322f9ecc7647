using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Quark
{
    /// <summary>
    /// Contains short info about room
    /// </summary>
    public class QuarkRoomShort
    {
        /// <summary>
        /// Room id on server.
        /// </summary>
        [JsonFieldName("id")]
        public int Id { get; private set; }
        [JsonFieldName("room_type")]
        public QuarkRoomType RoomType { get; private set; }
        /// <summary>
        /// Set users count in room
        /// </summary>
        [JsonFieldName("users_count")]
        public int Users { get; private set; }
        /// <summary>
        /// Optional; stays 0 when the server leaves it out.
        /// </summary>
        [JsonFieldName("max_users_count", IsOptional = true)]
        public int MaxUsersCount { get; private set; }
        [JsonFieldName("settings")]
        public RoomParams Params { get; private set; }
    }
}
