using System;
using System.Collections.Generic;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    /// <summary>
    /// Static chest definition; Name is both the localization key and the icon name under
    /// Resources/Chest.
    /// </summary>
    [Serializable]
    public class ChestTemplate
    {
        [JsonFieldName(Name = "id")]
        public int Id { get; private set; }

        [JsonFieldName(Name = "name")]
        public string Name { get; private set; }

        [JsonFieldName(Name = "type")]
        public ChestType Type { get; private set; }

        [JsonFieldName(Name = "drop_rate")]
        public DropRate DropRate { get; private set; }

        [JsonFieldName(Name = "open_count_max")]
        public int OpenCountMax { get; private set; }

        [JsonFieldName(Name = "items")]
        public List<ChestItemTemplate> ItemTemplates { get; private set; }
    }
}
