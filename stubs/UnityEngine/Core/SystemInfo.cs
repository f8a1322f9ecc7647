// Stand-in for the Unity engine: SystemInfo and QualitySettings.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// deviceUniqueIdentifier hashes the machine and user names and the quality names are fixed,
    /// where Unity reads the device and the project settings.
    /// </summary>
    public sealed class SystemInfo
    {
        private static string s_DeviceId;

        /// <summary>Stable per machine and user: a hash of their names.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_DeviceId == null)
                {
                    byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    s_DeviceId = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return s_DeviceId;
            }
        }
    }

    public sealed class QualitySettings
    {
        private static int s_Level = 2;

        public static string[] names
        {
            get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; }
        }

        public static int vSyncCount { get; set; }

        public static int GetQualityLevel()
        {
            return s_Level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            s_Level = Mathf.Clamp(index, 0, names.Length - 1);
        }
    }
}
