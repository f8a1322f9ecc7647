/*
 * Static definition of an item read from JSON. ItemMedkit and ViewData.LoadItemData read its id,
 * name, slot, display rating and required level.
 */
using CaltaTix.Legion.Network;
namespace CaltaTix.Legion.Dom
{
    public class ItemTemplate
    {
        [JsonFieldName("id")]
        public int Id { get; private set; }

        [JsonFieldName("name")]
        public string Name { get; private set; }

        [JsonFieldName("value")]
        public int Value { get; private set; }

        [JsonFieldName("equip_type")]
        public WeaponSlot Slot;

        [JsonFieldName("item_display_rating")]
        public int DisplayRating;

        [JsonFieldName("item_required_level")]
        public int RequiredLevel;
    }
}
