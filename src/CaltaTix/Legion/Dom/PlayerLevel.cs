using System;
using System.Collections.Generic;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    /// <summary>
    /// One player level; the static data lists them in order, level 1 first.
    /// </summary>
    [Serializable]
    public class PlayerLevel
    {
        [JsonFieldName(Name = "rewards")]
        public List<UserReward> Rewards { get; private set; }
    }
}
