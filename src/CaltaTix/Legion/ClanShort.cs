using System;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion
{
    /// <summary>
    /// A clan as listed in the clan list.
    /// </summary>
    [Serializable]
    public class ClanShort : ClanBase
    {
        [JsonFieldName(Name = "members_count")]
        public int MembersCount { get; private set; }

        [JsonFieldName(Name = "max_members")]
        public int MaxMembers { get; private set; }

        [JsonFieldName(Name = "score")]
        public int Score { get; private set; }
    }
}
