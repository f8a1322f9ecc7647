// Stand-in for the Unity engine: Screen (a 1280x720 phone screen), SleepTimeout, ScreenOrientation, Cursor.
namespace UnityEngine
{
    /// <summary>
    /// Screen reports a fixed 1280x720 at 160 dpi, where Unity returns the actual display's values.
    /// </summary>
    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
        Landscape = 3
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed class Screen
    {
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }

        public static float dpi
        {
            get { return 160f; }
        }

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static bool lockCursor { get; set; }
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    public class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
