/*
 * Two labels: LDR is 0, HDR is 1.
 */
namespace mset
{
    public enum ColorModeLabel
    {
        LDR,
        HDR
    }
}
