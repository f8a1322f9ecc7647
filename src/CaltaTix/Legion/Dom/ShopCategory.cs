/*
 * Shop sections numbered implicitly from Weapon 0 to ItemPack 15, so inserting or reordering
 * members changes every later number.
 */
namespace CaltaTix.Legion.Dom
{
    public enum ShopCategory
    {
        Weapon,
        Grenade,
        Item,
        Gadget,
        Camouflage,
        Premium,
        Kit,
        PersonalCustomization,
        Armor,
        Repair,
        Rent,
        Chest,
        ChestOpening,
        Special,
        Clan,
        ItemPack
    }
}
