// Stand-in for the Unity engine: SystemInfo and QualitySettings.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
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

        public static string deviceModel
        {
            get { return "Stand-in Android device"; }
        }

        public static string deviceName
        {
            get { return Environment.MachineName; }
        }

        public static string operatingSystem
        {
            get { return "Android OS 6.0 / API-23 (stand-in on " + Environment.OSVersion.VersionString + ")"; }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        public static int systemMemorySize
        {
            get { return 2048; }
        }

        public static int graphicsMemorySize
        {
            get { return 512; }
        }

        public static string graphicsDeviceName
        {
            get { return "Stand-in GPU"; }
        }

        public static bool supportsGyroscope
        {
            get { return false; }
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

        public static int antiAliasing { get; set; }

        public static int GetQualityLevel()
        {
            return s_Level;
        }

        public static void SetQualityLevel(int index)
        {
            SetQualityLevel(index, true);
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            s_Level = Mathf.Clamp(index, 0, names.Length - 1);
        }
    }
}
