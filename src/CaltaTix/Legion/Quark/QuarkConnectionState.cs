/*
 * Connection stages in order: NotConnected 0, Establishing, Connected, Authorized 3.
 */
namespace CaltaTix.Legion.Quark
{
    public enum QuarkConnectionState
    {
        NotConnected,
        Establishing,
        Connected,
        Authorized,
    }
}
