using System;
using System.Collections.Generic;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion
{
    /// <summary>
    /// Full clan data with its status message and members.
    /// </summary>
    [Serializable]
    public class Clan : ClanShort
    {
        [JsonFieldName(Name = "message")]
        public string Message { get; private set; }

        [JsonFieldName(Name = "members")]
        public List<ClanMember> Members { get; private set; }

        public void SetMembers(List<ClanMember> members)
        {
            Members = members;
        }

        /// <summary>
        /// Null when the user is not a member.
        /// </summary>
        public ClanMember GetMemberById(int userId)
        {
            for (int i = 0; i < Members.Count; i++)
            {
                if (Members[i].UserId == userId)
                {
                    return Members[i];
                }
            }
            return null;
        }
    }
}
