namespace CaltaTix.Legion
{
    using System;
    using System.Globalization;
    using UnityEngine;

    /// <summary>
    /// The last sign-in's auth token and crypto key, kept in PlayerPrefs with the server version
    /// they were issued for and the time they were written. The cache is valid only for the same
    /// server version and for a limited time after it was written.
    /// </summary>
    public static class AuthenticationCache
    {
        private const string AUTH_TOKEN_KEY = "auth_cache_token";
        private const string CRYPTO_KEY_KEY = "auth_cache_crypto_key";
        private const string VERSION_KEY = "auth_cache_version";
        private const string TIMESTAMP_KEY = "auth_cache_timestamp";

        /// <summary>
        /// How long a cached session is reused before a new sign-in is made.
        /// </summary>
        private static readonly TimeSpan MaxAge = TimeSpan.FromDays(1);

        public static bool HasValidCache(string version)
        {
            if (!PlayerPrefs.HasKey(AUTH_TOKEN_KEY) || !PlayerPrefs.HasKey(CRYPTO_KEY_KEY) || !PlayerPrefs.HasKey(TIMESTAMP_KEY))
            {
                return false;
            }
            if (PlayerPrefs.GetString(VERSION_KEY, null) != version)
            {
                return false;
            }
            long ticks;
            if (!long.TryParse(PlayerPrefs.GetString(TIMESTAMP_KEY), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks))
            {
                return false;
            }
            TimeSpan age = DateTime.UtcNow - new DateTime(ticks, DateTimeKind.Utc);
            return age >= TimeSpan.Zero && age < MaxAge;
        }

        public static string ReadAuthToken()
        {
            return PlayerPrefs.GetString(AUTH_TOKEN_KEY);
        }

        public static string ReadCryptoKey()
        {
            return PlayerPrefs.GetString(CRYPTO_KEY_KEY);
        }

        public static void WriteAuthToken(string authToken)
        {
            PlayerPrefs.SetString(AUTH_TOKEN_KEY, authToken);
            PlayerPrefs.Save();
        }

        public static void WriteCryptoKey(string cryptoKey)
        {
            PlayerPrefs.SetString(CRYPTO_KEY_KEY, cryptoKey);
            PlayerPrefs.Save();
        }

        public static void WriteVersion(string version)
        {
            PlayerPrefs.SetString(VERSION_KEY, version);
            PlayerPrefs.Save();
        }

        public static void WriteCurrentTimeAsCacheTimestamp()
        {
            PlayerPrefs.SetString(TIMESTAMP_KEY, DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Forgets the cached session, so the next start signs in again.
        /// </summary>
        public static void Drop()
        {
            PlayerPrefs.DeleteKey(AUTH_TOKEN_KEY);
            PlayerPrefs.DeleteKey(CRYPTO_KEY_KEY);
            PlayerPrefs.DeleteKey(VERSION_KEY);
            PlayerPrefs.DeleteKey(TIMESTAMP_KEY);
            PlayerPrefs.Save();
        }
    }
}
