using System;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    /// <summary>
    /// A battle map; ResourceName is the scene to load and Name the localization key.
    /// </summary>
    [Serializable]
    public class Map
    {
        [JsonFieldName(Name = "id")]
        public int Id { get; private set; }

        [JsonFieldName(Name = "name")]
        public string Name { get; private set; }

        [JsonFieldName(Name = "resource_name")]
        public string ResourceName { get; private set; }

        /// <summary>
        /// Players per team; a tournament room holds twice as many.
        /// </summary>
        [JsonFieldName(Name = "max_players_count")]
        public int MaxPlayersCount { get; private set; }
    }
}
