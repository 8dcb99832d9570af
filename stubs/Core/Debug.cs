// Stand-in for UnityEngine.Debug (Unity engine): log lines to standard output (errors to standard error); drawing does nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message) => Console.Out.WriteLine(Text(message));
        public static void LogWarning(object message) => Console.Out.WriteLine(Text(message));
        public static void LogError(object message) => Console.Error.WriteLine(Text(message));
        public static void LogError(object message, Object context) => LogError(message);

        // An exception thrown by a script message or coroutine: logged, the loop goes on (as in Unity).
        internal static void LogException(Exception e) => Console.Error.WriteLine(e.ToString());

        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void Break() { }
        public static void DebugBreak() { }
    }
}
