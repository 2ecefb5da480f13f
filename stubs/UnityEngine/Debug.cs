// Stand-in for UnityEngine.Debug: log lines to the console and to Application.logMessageReceived; scene-view line drawing draws nothing (no renderer).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object consoleLock = new object();

        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (consoleLock)
            {
                switch (type)
                {
                    case LogType.Log: Console.WriteLine(text); break;
                    case LogType.Warning: Console.WriteLine("Warning: " + text); break;
                    default: Console.WriteLine(type + ": " + text); break;
                }
            }
            Application.CallLogCallback(text, stackTrace, type);
        }

        static void Write(LogType type, object message)
        {
            Write(type, message, new System.Diagnostics.StackTrace(2, true).ToString());
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }
}
