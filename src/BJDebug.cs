using UnityEngine;

namespace BJFramework
{
    /// <summary>
    /// The game's logger over the engine's log. LogCR and LogCG are the red and green highlighted
    /// lines; all but errors are written only while EnableDebug is on.
    /// </summary>
    public static class BJDebug
    {
        public static bool EnableDebug = false;

        public static void Log(object message) { if (EnableDebug) Debug.Log(message); }
        public static void Log(object context, string message) { if (EnableDebug) Debug.Log(context + ": " + message); }
        public static void LogCR(object message) { if (EnableDebug) Debug.Log("[R] " + message); }
        public static void LogCR(object context, string message) { if (EnableDebug) Debug.Log("[R] " + context + ": " + message); }
        public static void LogCG(object message) { if (EnableDebug) Debug.Log("[G] " + message); }
        public static void LogCG(object context, string message) { if (EnableDebug) Debug.Log("[G] " + context + ": " + message); }
        public static void LogWarning(object message) { if (EnableDebug) Debug.LogWarning(message); }
        public static void LogWarning(object context, string message) { if (EnableDebug) Debug.LogWarning(context + ": " + message); }
        public static void LogError(object message) { Debug.LogError(message); }
        public static void LogError(object context, string message) { Debug.LogError(context + ": " + message); }
    }
}
