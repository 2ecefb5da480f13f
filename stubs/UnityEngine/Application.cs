// Stands in for UnityEngine.Application: the folders of this checkout, the platform, scene loads, quit, the log callback.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        static string root;

        // The checkout: the folder holding Game.sln, above the running assembly.
        static string Root
        {
            get
            {
                if (root != null) return root;
                for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "Game.sln"))) return root = d.FullName;
                return root = Directory.GetCurrentDirectory();
            }
        }

        public static string dataPath { get { return Path.Combine(Root, "assets"); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        // Writable: the folder named by GAME_PERSISTENT_DATA, else persistent/ in the checkout (ignored by git).
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Root, "persistent");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static RuntimePlatform platform { get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static bool quitRequested { get; private set; }
        public static void Quit() { quitRequested = true; }

        // No browser here: the address is only logged.
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

        public static AsyncOperation LoadLevelAsync(string name) { return Scenes.LoadAsync(name); }

        internal static void CallLogCallback(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type);
        }
    }
}
