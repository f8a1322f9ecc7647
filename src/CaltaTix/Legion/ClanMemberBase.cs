using System;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion
{
    /// <summary>
    /// A player as clan records name one.
    /// </summary>
    [Serializable]
    public class ClanMemberBase
    {
        [JsonFieldName(Name = "user_id")]
        public int UserId { get; private set; }

        [JsonFieldName(Name = "username")]
        public string UserName { get; private set; }
    }
}
