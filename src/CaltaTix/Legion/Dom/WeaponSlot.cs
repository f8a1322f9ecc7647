/*
 * Equipment slots numbered Primary 0 through Helmet 6.
 */
namespace CaltaTix.Legion.Dom
{
    public enum WeaponSlot
    {
        Primary,
        Secondary,
        Throwable,
        Melee,
        Medkit,
        Armor,
        Helmet,
    }
}
