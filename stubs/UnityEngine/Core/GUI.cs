// Stand-in for the Unity engine: immediate-mode GUI (GUI, GUILayout), which draws nothing here.
namespace UnityEngine
{
    public static class GUI
    {
        public static void DragWindow()
        {
        }
    }

    public static class GUILayout
    {
        public static void Label(string text)
        {
        }

        public static void Space(float pixels)
        {
        }
    }
}
