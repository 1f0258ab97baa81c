// Stand-in for the Unity engine's log (UnityEngine.Debug, StackTraceUtility): one line per message on standard output, prefixed with game time.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class Debug
    {
        private static void Write(string kind, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            string stamp = "[" + Time.time.ToString("0.000", CultureInfo.InvariantCulture) + "] ";
            Console.Out.WriteLine(stamp + kind + text);
        }

        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Exception: ", exception);

        // Lines are drawn only in the editor's scene view: nothing to draw here.
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace() => Environment.StackTrace;
    }
}
