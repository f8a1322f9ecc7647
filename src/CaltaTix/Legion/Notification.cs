using System;
using CaltaTix.Legion.Network;
using SimpleJSON;

namespace CaltaTix.Legion
{
    /// <summary>
    /// A notification for the player, such as a clan invite. Its data stays raw JSON until read
    /// with GetData as the type its kind needs.
    /// </summary>
    [Serializable]
    public class Notification
    {
        [JsonFieldName(Name = "id")]
        public int Id { get; private set; }

        [JsonFieldName(Name = "read")]
        public bool IsRead { get; set; }

        [JsonFieldName(Name = "data")]
        public JSONNode Data { get; private set; }

        public T GetData<T>()
        {
            return Data.Deserialize<T>();
        }

        /// <summary>
        /// Data of a clan invite: the clan and the player who invites.
        /// </summary>
        [Serializable]
        public class Invite
        {
            [JsonFieldName(Name = "clan")]
            public ClanBase Clan { get; private set; }

            [JsonFieldName(Name = "user")]
            public ClanMemberBase User { get; private set; }
        }
    }
}
