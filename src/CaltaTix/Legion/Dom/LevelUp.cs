using System;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    /// <summary>
    /// Sent by the server when the player reaches a new level, with the experience carried over.
    /// </summary>
    [Serializable]
    public class LevelUp
    {
        [JsonFieldName(Name = "level")]
        public int NewLevel { get; private set; }

        [JsonFieldName(Name = "exp")]
        public int Experience { get; private set; }

        [JsonFieldName(Name = "exp_threshold")]
        public int ExperienceThreshold { get; private set; }
    }
}
