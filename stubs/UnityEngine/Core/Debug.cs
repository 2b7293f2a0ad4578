// Stand-in for UnityEngine.Debug (the Unity engine is not part of this project): the log goes to
// standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Write("", message); }
        /// <summary>
        /// The context object is ignored in this stub, unlike Unity, which links the logged message
        /// to that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }

        static void Write(string level, object message)
        {
            lock (typeof(Debug)) Console.Out.WriteLine(level + (message == null ? "Null" : message.ToString()));
        }
    }
}
