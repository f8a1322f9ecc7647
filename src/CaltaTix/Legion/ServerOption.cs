/*
 * Server choice: Stable 0, Development 1, Beta 2.
 */
namespace CaltaTix.Legion
{
    public enum ServerOption
    {
        Stable,
        Development,
        Beta
    }
}
