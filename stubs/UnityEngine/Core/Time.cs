// Stand-in for the Unity engine: Time, advanced by a fixed step each frame and scaled by timeScale.
namespace UnityEngine
{
    public class Time
    {
        // Kept in double so that long runs do not drift; the engine loop advances them.
        // Waits compare with this slack, so that summed steps (0.02 + 0.02 ...) reach round times.
        internal const double Epsilon = 1e-6;

        internal static double s_Time;
        internal static double s_UnscaledTime;
        internal static double s_LevelLoadTime;
        internal static float s_FrameStep = 0.02f;
        internal static int s_FrameCount;
        internal static bool s_InFixedUpdate;
        private static float s_TimeScale = 1f;
        private static float s_FixedDeltaTime = 0.02f;

        public static float time
        {
            get { return (float)s_Time; }
        }

        public static float deltaTime
        {
            get { return (s_InFixedUpdate ? s_FixedDeltaTime : s_FrameStep) * s_TimeScale; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_FrameStep; }
        }

        /// <summary>The frames' unscaled time, so that real-time waits agree with the stepped frames.</summary>
        public static float realtimeSinceStartup
        {
            get { return (float)s_UnscaledTime; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value; }
        }

        public static float smoothDeltaTime
        {
            get { return deltaTime; }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        internal static void Advance()
        {
            s_UnscaledTime += s_FrameStep;
            s_Time += s_FrameStep * s_TimeScale;
        }

        internal static void Reset()
        {
            s_Time = 0;
            s_UnscaledTime = 0;
            s_LevelLoadTime = 0;
            s_FrameCount = 0;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
            s_InFixedUpdate = false;
        }
    }
}
