// Part of the stand-in for the Unity engine: Debug prints to the console with its level.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static void Print(string level, object message)
        {
            lock (Console.Out) Console.Out.WriteLine(level + (message ?? "Null"));
        }

        public static void Log(object message) => Print("[Log] ", message);
        /// <summary>
        /// The context is ignored; Unity's Editor uses it to highlight the object.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Print("[Warning] ", message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Print("[Error] ", message);
        public static void LogException(Exception exception) => Print("[Exception] ", exception);
    }
}
