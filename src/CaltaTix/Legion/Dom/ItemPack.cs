using System;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    /// <summary>
    /// A pack of items sold together; Key is the item id of its shop offer.
    /// </summary>
    [Serializable]
    public class ItemPack
    {
        [JsonFieldName(Name = "key")]
        public int Key { get; private set; }

        [JsonFieldName(Name = "name")]
        public string Name { get; private set; }
    }
}
