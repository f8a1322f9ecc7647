/*
 * Gestures: None is 0, the default, and SwipeDown is 1.
 */
namespace LunarConsolePlugin
{
    public enum Gesture
    {
        None,
        SwipeDown,
    }
}
