// Stand-in for the Unity engine: Input as a device with no keys pressed, axes at 0 and no touches.
using System;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }

        public float deltaTime { get; set; }

        public TouchPhase phase { get; set; }
    }

    public sealed class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }

        public static float GetAxis(string axisName)
        {
            return 0f;
        }

        public static bool GetMouseButton(int button)
        {
            return false;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return false;
        }

        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static int touchCount
        {
            get { return 0; }
        }

        public static Touch[] touches
        {
            get { return new Touch[0]; }
        }

        public static Vector3 acceleration
        {
            get { return Vector3.zero; }
        }

        /// <summary>There are no touches, so any index is out of bounds (as Unity).</summary>
        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }
    }
}
