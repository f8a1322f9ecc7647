using System;
using CaltaTix.Legion.Network;
using CaltaTix.Legion.Quark;

namespace CaltaTix.Legion.Dom
{
    /// <summary>
    /// The player level a game mode opens at.
    /// </summary>
    [Serializable]
    public class GameModeSettings
    {
        [JsonFieldName(Name = "game_type")]
        public QuarkRoomType GameMode { get; private set; }

        [JsonFieldName(Name = "required_level")]
        public int LevelRequirement { get; private set; }
    }
}
