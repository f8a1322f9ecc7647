/*
 * Two grip kinds: RifleGrip 0, PistolGrip 1.
 */
namespace CaltaTix.Legion.Dom
{
    public enum WeaponGrip
    {
        RifleGrip,
        PistolGrip
    }

}
