/*
 * String keys for locally stored player settings: sound, touch controls, graphics, server address,
 * customization, level-update markers and a cached authorization token, crypto key, date and
 * version. Lookups go by the string, not the constant name, so changing a string means values
 * saved under the old one are no longer found through that constant.
 */
namespace CaltaTix.Legion
{
    public static class PlayerPreferances
    {
        // sound
        public const string MUSIC_VOLUME = "music_volume";
        public const string SOUND_VOLUME = "sound_volume";

        // mobile interaction
        public const string AIM_SENSIVITY = "aiming_sensivity";
        public const string AIM_ACCELERATION = "aiming_acceleration";
        public const string AIM_HELPER = "aiming_helper";
        public const string AUTO_SHOOT = "auto_shoot";
        public const string AUTOHORIZONT = "autohorizont";
        public const string FIXED_STICK = "fixed_stick";
        public const string SMART_SWITCH = "smart_switch";
        public const string AUTO_REPAIR = "auto_repair";

        public const string NATIVE_TOUCH = "native_touch";

        public const string REQUEST_BUY = "request_buy";

        public const string GRAPHICS_QUALITY = "graphics_quality";

        public const string VSYNC = "enable_vsync";

        public const string GATEWAY = "regional_server_address";

        public const string GATEWAYS_CACHE = "gateways_cache";

        public const string CUSTOMIZE_ITEMS = "customize_items";

        public const string LEFT_HANDER_MODE = "left_hander_mode";

        /// <summary>
        /// Both strings end in LEY, not the KEY of the constant names; the strings are what gets
        /// matched.
        /// </summary>
        public const string LEVEL_UPDATED_STORAGE_KEY = "LEVEL_UPDATED_STORAGE_LEY";
        public const string LEVEL_UPDATE_TOPMOST_STORAGE_KEY = "LEVEL_UPD_BEGIN_STORAGE_LEY";

        public const string BETA_WARNING_SHOWN = "BETA_WARNING_SHOWN";

        /// <summary>
        /// The string reads AUTHORIZATION_ACCEPTED while the constant is named
        /// CANCELLED_AUTHORIZATION.
        /// </summary>
        public const string CANCELLED_AUTHORIZATION = "AUTHORIZATION_ACCEPTED";

        /// <summary>
        /// Its string is CACHE_AUTH_KEY, not a token-named key.
        /// </summary>
        public const string CACHE_AUTH_TOKEN = "CACHE_AUTH_KEY";

        public const string CACHE_CRYPTO_KEY = "CACHE_CRYPTO_KEY";

        public const string CACHE_AUTH_DATE = "CACHE_AUTH_DATE";

        public const string CACHE_AUTH_VERSION = "CACHE_AUTH_VERSION";
    }
}
