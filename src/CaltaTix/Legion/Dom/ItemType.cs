/*
 * Item kinds; the first five WeaponSlot names share these numbers, PrimaryWeapon and Primary both
 * 0.
 */
namespace CaltaTix.Legion.Dom
{
    public enum ItemType
    {
        PrimaryWeapon,
        SecondaryWeapon,
        Throwable,
        Melee,
        Medkit
    }
}
