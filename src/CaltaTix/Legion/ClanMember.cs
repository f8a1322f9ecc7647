using System;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion
{
    /// <summary>
    /// A member of the player's or a viewed clan.
    /// </summary>
    [Serializable]
    public class ClanMember : ClanMemberBase
    {
        [JsonFieldName(Name = "level")]
        public int Level { get; private set; }

        [JsonFieldName(Name = "role")]
        public ClanRole Role { get; private set; }

        [JsonFieldName(Name = "online")]
        public bool IsOnline { get; private set; }
    }
}
