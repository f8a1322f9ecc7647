/*
 * Four sign-in services, numbered GooglePlay 0 through GameCenter 3.
 */
namespace CaltaTix.Legion.Dom
{
    public enum AuthorizationService
    {
        GooglePlay,
        Facebook,
        Guest,
        GameCenter
    }
}
