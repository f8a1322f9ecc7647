/*
 * Zoom kinds: Common is 0, SniperScope 1.
 */
namespace CaltaTix.Legion
{
    public enum WeaponZoomType
    {
        Common = 0,
        SniperScope
    }
}
