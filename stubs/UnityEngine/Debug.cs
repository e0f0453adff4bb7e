// Stand-in for the Unity engine: Debug, logging to the console and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Passes every log call to write, which prints errors, exceptions and asserts to standard
    /// error with their type, warnings with a prefix and other messages plainly, then hands the
    /// text and type to Application.messageLogged; context arguments are ignored.
    /// </summary>
    public static class Debug
    {
        /// <summary>
        /// Always true in this stub, while in Unity it is false in non-development player builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        static void write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            switch (type)
            {
                case LogType.Error:
                case LogType.Exception:
                case LogType.Assert:
                    Console.Error.WriteLine(type + ": " + text);
                    break;
                case LogType.Warning:
                    Console.WriteLine("Warning: " + text);
                    break;
                default:
                    Console.WriteLine(text);
                    break;
            }
            Application.messageLogged(text, type);
        }

        public static void Log(object message) { write(LogType.Log, message); }
        public static void Log(object message, Object context) { write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { write(LogType.Log, string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { write(LogType.Warning, string.Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { write(LogType.Error, message); }
        public static void LogError(object message, Object context) { write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { write(LogType.Error, string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { write(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { write(LogType.Exception, exception); }

        public static void Assert(bool condition) { if (!condition) write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) write(LogType.Assert, message); }

        // Drawing is the editor's: nothing to draw here.
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void Break() { }
    }
}
