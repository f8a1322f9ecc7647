// Stand-in for the Unity engine: Debug, logging to the console (stdout) and to Application's log callbacks.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, message, string.Empty);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, string.Empty);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, Environment.StackTrace);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.ToString());
        }

        /// <summary>
        /// Empty here, so nothing is drawn; in Unity the line shows in the Scene view while the
        /// game runs in the Editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }

        /// <summary>
        /// Does nothing here; Unity's Debug.Break pauses the Editor.
        /// </summary>
        public static void Break()
        {
        }

        // Errors, asserts and exceptions carry a prefix (and the exception its stack) so they stand out.
        private static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            switch (type)
            {
                case LogType.Warning:
                    Console.Out.WriteLine("WARNING: " + text);
                    break;
                case LogType.Error:
                case LogType.Assert:
                    Console.Out.WriteLine("ERROR: " + text);
                    break;
                case LogType.Exception:
                    Console.Out.WriteLine("EXCEPTION: " + stackTrace);
                    break;
                default:
                    Console.Out.WriteLine(text);
                    break;
            }
            Application.RaiseLogMessage(text, stackTrace, type);
        }
    }
}
