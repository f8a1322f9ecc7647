// Stand-in for the Unity engine: PlayerPrefs, kept in a plain text file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        /// <summary>
        /// Every PlayerPrefs call takes this lock, so this stub accepts calls from any thread.
        /// Unity allows PlayerPrefs only on the main thread and throws elsewhere.
        /// </summary>
        private static readonly object s_Lock = new object();
        // Values are int, float or string; a Get of another type gives the default, as Unity.
        private static Dictionary<string, object> s_Values;
        private static bool s_Dirty;
        private static bool s_ExitHooked;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        // One entry a line: type letter (i, f, s), tab, escaped key, tab, escaped value.
        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
                        {
                            string[] parts = line.Split('\t');
                            if (parts.Length != 3)
                            {
                                continue;
                            }
                            string key = Uri.UnescapeDataString(parts[1]);
                            string text = Uri.UnescapeDataString(parts[2]);
                            switch (parts[0])
                            {
                                case "i":
                                    s_Values[key] = int.Parse(text, CultureInfo.InvariantCulture);
                                    break;
                                case "f":
                                    s_Values[key] = float.Parse(text, CultureInfo.InvariantCulture);
                                    break;
                                default:
                                    s_Values[key] = text;
                                    break;
                            }
                        }
                    }
                    if (!s_ExitHooked)
                    {
                        s_ExitHooked = true;
                        AppDomain.CurrentDomain.ProcessExit += (sender, e) => Save();
                    }
                }
                return s_Values;
            }
        }

        private static void Set(string key, object value)
        {
            lock (s_Lock)
            {
                Values[key] = value;
                s_Dirty = true;
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (s_Lock)
            {
                object value;
                return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static int GetInt(string key)
        {
            return Get(key, 0);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static float GetFloat(string key)
        {
            return Get(key, 0f);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? string.Empty);
        }

        public static string GetString(string key)
        {
            return Get(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static bool HasKey(string key)
        {
            lock (s_Lock)
            {
                return Values.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock)
            {
                s_Dirty |= Values.Remove(key);
            }
        }

        public static void DeleteAll()
        {
            lock (s_Lock)
            {
                Values.Clear();
                s_Dirty = true;
            }
        }

        /// <summary>Writes the file (Unity also saves on quit; so does the engine loop).</summary>
        public static void Save()
        {
            lock (s_Lock)
            {
                if (s_Values == null || !s_Dirty)
                {
                    return;
                }
                StringBuilder text = new StringBuilder();
                foreach (KeyValuePair<string, object> pair in s_Values)
                {
                    string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                    string value = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                    text.Append(type).Append('\t').Append(Uri.EscapeDataString(pair.Key)).Append('\t').Append(Uri.EscapeDataString(value)).Append('\n');
                }
                File.WriteAllText(FilePath, text.ToString(), Encoding.UTF8);
                s_Dirty = false;
            }
        }

        /// <summary>Saves, then forgets the values so that the next use reads the file again.</summary>
        internal static void ResetCache()
        {
            Save();
            lock (s_Lock)
            {
                s_Values = null;
            }
        }
    }
}
