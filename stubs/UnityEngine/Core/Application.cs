// Stand-in for the Unity engine: Application (an Android player: paths, platform, levels, Quit, log callbacks).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6,
        Czech = 7, Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13,
        French = 14, German = 15, Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21,
        Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27,
        Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
        Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39,
        ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static string s_PersistentDataPath;
        private static LogCallback s_LegacyLogHandler;
        [ThreadStatic]
        private static bool s_InLogCallback;
        internal static bool s_QuitRequested;

        public static event LogCallback logMessageReceived;

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static RuntimePlatform platform
        {
            // These are fixed values: platform always reads as Android, isEditor as false and
            // isMobilePlatform as true on any machine, while Unity reports the player actually
            // running.
            get { return RuntimePlatform.Android; }
        }

        public static bool isMobilePlatform
        {
            get { return true; }
        }

        /// <summary>LEGION_DATA_PATH if set, else a folder under the temp folder; created on first use.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    string path = Environment.GetEnvironmentVariable("LEGION_DATA_PATH");
                    if (string.IsNullOrEmpty(path))
                    {
                        path = Path.Combine(Path.GetTempPath(), "LegionData");
                    }
                    Directory.CreateDirectory(path);
                    s_PersistentDataPath = path;
                }
                return s_PersistentDataPath;
            }
        }

        public static string version
        {
            get { return "1.0"; }
        }

        public static string bundleIdentifier
        {
            get { return "com.example.legion"; }
        }

        public static string identifier
        {
            get { return bundleIdentifier; }
        }

        /// <summary>
        /// Always English here, unlike Unity, which reads the language of the device.
        /// </summary>
        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Asks the engine loop to stop; it sends OnApplicationQuit and the Player ends.</summary>
        public static void Quit()
        {
            EngineLoop.RequestQuit();
        }

        public static void OpenURL(string url)
        {
            // Only logs the URL; Unity hands it to the system to open, usually in a browser.
            Debug.Log("OpenURL: " + url);
        }

        // ---- Levels ----

        public static int loadedLevel
        {
            get { return EngineLoop.s_LoadedScene; }
        }

        public static void LoadLevel(string name)
        {
            EngineLoop.RequestLoad(EngineLoop.SceneIndex(name, name), false, null);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return EngineLoop.RequestLoadAsync(EngineLoop.SceneIndex(name, name), false);
        }

        // ---- Log callbacks ----

        /// <summary>Unity 4's single log handler (replaced by each call; null removes it).</summary>
        public static void RegisterLogCallback(LogCallback handler)
        {
            s_LegacyLogHandler = handler;
        }

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            if (s_InLogCallback)
            {
                return;
            }
            s_InLogCallback = true;
            try
            {
                if (s_LegacyLogHandler != null)
                {
                    s_LegacyLogHandler(condition, stackTrace, type);
                }
                if (logMessageReceived != null)
                {
                    logMessageReceived(condition, stackTrace, type);
                }
            }
            catch (Exception e)
            {
                Console.Out.WriteLine("EXCEPTION (in a log callback): " + e);
            }
            finally
            {
                s_InLogCallback = false;
            }
        }

        internal static void ResetCallbacks()
        {
            s_LegacyLogHandler = null;
            logMessageReceived = null;
            s_QuitRequested = false;
        }
    }
}
