/*
 * Weapon categories; None is 0, the default, and Detonator is 7.
 */
namespace CaltaTix.Legion.Dom
{
    public enum WeaponCategory
    {
        None,
        Pistol,
        AssaultRifle,
        SniperRifle,
        Grenade,
        Shotgun,
        Knife,
        Detonator
    }

}
