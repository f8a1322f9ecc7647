/*
 * Integer status codes: OK is 0 and every other code is negative, grouped by range: generic -1 to
 * -5, request -10 and -12, login -20, service -99, and client side -1000 and -1001.
 */
namespace CaltaTix.Legion.Lepton
{
    public static class LeptonStatus
    {
        // generic states
        public const int OK = 0;
        public const int INVALID_PARAMETERS = -1;
        public const int INVALID_OPERATION = -2;
        public const int ADV_ERROR = -5;

        // request errors
        public const int MISSING_PARAMETER = -10;
        public const int LINK_ACCOUNT_EXIST = -12;

        // login and access errors
        public const int VERSION_OUTDATED = -20;

        // service errors
        public const int SERVER_MAINTENANCE = -99;

        // client-side errors
        public const int CLIENT_ERROR = -1000;
        public const int HTTPS_ERROR = -1001;
    }
}
