/*
 * In-app purchase stores: AppStore is 0, GooglePlay is 1.
 */
namespace CaltaTix.Legion.Dom
{
    public enum InappGate
    {
        AppStore,
        GooglePlay
    }
}
