// Stand-in for the game's own servers: the data both servers answer from (plain JSON files in data/).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace LegionServers
{
    public class Store
    {
        private readonly string _dataDir;
        private readonly ConcurrentDictionary<string, byte[]> _sessions = new ConcurrentDictionary<string, byte[]>();
        private readonly object _profileLock = new object();
        private JsonObject _profile;

        public Store(string dataDir)
        {
            _dataDir = dataDir;
        }

        /// <summary>The text of data/name, with $NAME tokens replaced by the given values.</summary>
        public string ReadText(string name, params string[] tokensAndValues)
        {
            string text = File.ReadAllText(Path.Combine(_dataDir, name));
            for (int i = 0; i + 1 < tokensAndValues.Length; i += 2)
                text = text.Replace(tokensAndValues[i], tokensAndValues[i + 1]);
            return text;
        }

        public JsonNode Read(string name, params string[] tokensAndValues)
        {
            return JsonNode.Parse(ReadText(name, tokensAndValues));
        }

        /// <summary>
        /// The player profile, read once from data/profile.json and kept in memory; with the setting
        /// LEGION_NEW_PLAYER=1 it starts as a new player's.
        /// </summary>
        public JsonObject Profile
        {
            get
            {
                lock (_profileLock)
                {
                    if (_profile == null)
                    {
                        _profile = Read("profile.json").AsObject();
                        if (Environment.GetEnvironmentVariable("LEGION_NEW_PLAYER") == "1")
                            AsNewPlayer(_profile);
                    }
                    return _profile;
                }
            }
        }

        /// <summary>A new player's profile: the tutorial not begun and the calendar's day not taken.</summary>
        public static void AsNewPlayer(JsonObject profile)
        {
            profile["tutorial_step"] = 0;
            profile["progress_marker"] = 0;
            profile["daily_bonus"]["taken"] = false;
        }

        public void UpdateProfile(Action<JsonObject> change)
        {
            lock (_profileLock)
                change(Profile);
        }

        /// <summary>Opens a session: a new auth key and its 32-byte crypto key.</summary>
        public string OpenSession(out byte[] cryptoKey)
        {
            cryptoKey = RandomNumberGenerator.GetBytes(32);
            string authKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            _sessions[authKey] = cryptoKey;
            return authKey;
        }

        public byte[] FindSession(string authKey)
        {
            byte[] key;
            return authKey != null && _sessions.TryGetValue(authKey, out key) ? key : null;
        }
    }
}
