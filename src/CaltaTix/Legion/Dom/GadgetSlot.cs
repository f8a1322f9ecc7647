/*
 * Gadget slots; None is -1, so Sight is 0 and Cage 4.
 */
namespace CaltaTix.Legion.Dom
{
    public enum GadgetSlot
    {
        None = -1,
        Sight,
        Grip,
        Muzzle,
        Camo,
        Cage
    }
}
