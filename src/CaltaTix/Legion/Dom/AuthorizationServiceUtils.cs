/*
 * Converts between AuthorizationService values and the string names the server uses.
 */
using System;

namespace CaltaTix.Legion.Dom
{
    public static class AuthorizationServiceUtils
    {
        public const string FACEBOOK = "facebook";
        public const string GOOGLE_PLAY = "google-play-games";
        public const string GUEST = "public-google";
        public const string EDITOR = "public-editor";

        /// <summary>
        /// Only the three services have names; any other value throws.
        /// </summary>
        public static string GetName(this AuthorizationService service)
        {
            switch (service)
            {
                case AuthorizationService.GooglePlay:
                    return GOOGLE_PLAY;
                case AuthorizationService.Facebook:
                    return FACEBOOK;
                case AuthorizationService.Guest:
                    return GUEST;
                default:
                    throw new InvalidOperationException("Unknown service: " + service);
            }
        }

        /// <summary>
        /// Both the editor and guest names map to Guest, so a round trip is not exact:
        /// "public-editor" becomes Guest, and GetName returns "public-google" for it. Unknown names
        /// throw.
        /// </summary>
        public static AuthorizationService GetServise(string name)
        {
            switch (name)
            {
                case FACEBOOK:
                    return AuthorizationService.Facebook;

                case GOOGLE_PLAY:
                    return AuthorizationService.GooglePlay;

                case EDITOR:
                    return AuthorizationService.Guest;

                case GUEST:
                    return AuthorizationService.Guest;
                default:
                    throw new InvalidOperationException("Unknown name: " + name);
            }
        }
    }
}
