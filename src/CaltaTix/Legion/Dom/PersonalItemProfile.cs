/*
 * One personal item entry from JSON. ItemHelmet.GetInventoryId matches ItemId against a template
 * id and returns this entry's Id.
 */
using System;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    [Serializable]
    public class PersonalItemProfile
    {
        [JsonFieldName("id")]
        public int Id { get; private set;}
        [JsonFieldName(Name = "item_id")]
        public int ItemId { get; private set;}
        [JsonFieldName(Name = "type")]
        public PersonalItemType Type { get; private set;}
        [JsonFieldName(Name = "count")]
        public int Count { get; private set; }
    }
}
