/*
 * One inventory entry from JSON: the entry id, the referenced item_id, an equip_type read as a
 * WeaponSlot, and a count.
 */
using System;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    [Serializable]
    public class ItemProfile
    {
        [JsonFieldName("id")]
        public int Id { get; private set;}
        [JsonFieldName(Name = "item_id")]
        public int ItemId { get; private set;}
        [JsonFieldName(Name = "equip_type")]
        public WeaponSlot Slot { get; private set;}
        [JsonFieldName(Name = "count")]
        public int Count { get; private set;}
    }
}
