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
        public static bool isDebugBuild
        {
            get { return true; }
        }

        public static bool developerConsoleVisible { get; set; }

        public static void Log(object message)
        {
            Write(LogType.Log, message, string.Empty);
        }

        public static void Log(object message, Object context)
        {
            Write(LogType.Log, message, string.Empty);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args), string.Empty);
        }

        public static void LogFormat(Object context, string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args), string.Empty);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, string.Empty);
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, message, string.Empty);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write(LogType.Warning, string.Format(format, args), string.Empty);
        }

        public static void LogWarningFormat(Object context, string format, params object[] args)
        {
            Write(LogType.Warning, string.Format(format, args), string.Empty);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, Environment.StackTrace);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, message, Environment.StackTrace);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, string.Format(format, args), Environment.StackTrace);
        }

        public static void LogErrorFormat(Object context, string format, params object[] args)
        {
            Write(LogType.Error, string.Format(format, args), Environment.StackTrace);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.ToString());
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                Write(LogType.Assert, "Assertion failed", Environment.StackTrace);
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                Write(LogType.Assert, message, Environment.StackTrace);
            }
        }

        public static void Assert(bool condition, string message)
        {
            Assert(condition, (object)message);
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest)
        {
        }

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
