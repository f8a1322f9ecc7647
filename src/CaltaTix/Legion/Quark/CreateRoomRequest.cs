using CaltaTix.Legion.Network;
using SimpleJSON;

namespace CaltaTix.Legion.Quark
{
    /// <summary>
    /// Resulting request for Create room. 
    /// </summary>
    public class CreateRoomRequest
    {
        /// <summary>
        /// Respresents Room Id at the server
        /// </summary>
        [JsonFieldName("id")]
        public int RoomId { get; private set; }
        /// <summary>
        /// Room's map id.
        /// </summary>
        [JsonFieldName("map_id")]
        public int MapId { get; private set; }

        /// <summary>
        /// Is room already created on Photon or not. If true - new room and need to be created on Photon. If false - room on Photon and client applies as its players
        /// </summary>
        [JsonFieldName("is_new")]
        public bool IsNotCreatedAtPhoton { get; private set; }

        /// <summary>
        /// Is custom room - custom set parameters
        /// </summary>
        [JsonFieldName("custom")] // JSON "custom": false,
        public bool IsCustom { get; private set; }

        /// <summary>
        /// Room type. Return what user sent if successful.
        /// </summary>
        [JsonFieldName("room_type")]
        public QuarkRoomType RoomType { get; private set; }

        /// <summary>
        /// Represents Max users count in room
        /// </summary>
        [JsonFieldName("max_users_count", IsOptional = true)]
        public int MaxUsersCount { get; private set; }
    }
}
