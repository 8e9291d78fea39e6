// Stand-in for the Unity engine's Debug: writes each message to standard error as one line, prefixed by its level.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Write("Log", message); }
        /// <summary>
        /// The context is dropped here; Unity uses it to link the message to that object in the
        /// Console.
        /// </summary>
        public static void Log(object message, Object context) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogWarning(object message, Object context) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogError(object message, Object context) { Write("Error", message); }
        public static void LogException(Exception exception) { Write("Exception", exception.GetType().Name + ": " + exception.Message); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }

        static void Write(string level, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine(level + ": " + text.Replace("\r", "").Replace('\n', ' '));
        }
    }
}
