using System;

namespace BJFramework
{
    /// <summary>
    /// The game's logger. LogCR and LogCG are the red and green highlighted lines; all but errors
    /// are written only while EnableDebug is on.
    /// </summary>
    public static class BJDebug
    {
        public static bool EnableDebug = false;

        public static void Log(object message) { Write("", null, message); }
        public static void Log(object context, string message) { Write("", context, message); }
        public static void LogCR(object message) { Write("[R] ", null, message); }
        public static void LogCR(object context, string message) { Write("[R] ", context, message); }
        public static void LogCG(object message) { Write("[G] ", null, message); }
        public static void LogCG(object context, string message) { Write("[G] ", context, message); }
        public static void LogWarning(object message) { Write("[Warning] ", null, message); }
        public static void LogWarning(object context, string message) { Write("[Warning] ", context, message); }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("[Error] " + message);
        }

        public static void LogError(object context, string message)
        {
            Console.Error.WriteLine("[Error] " + context + ": " + message);
        }

        private static void Write(string tag, object context, object message)
        {
            if (EnableDebug)
                Console.WriteLine(tag + (context == null ? "" : context + ": ") + message);
        }
    }
}
