// Stands in for UnityEngine.Input: the pointer state that Player feeds between frames.
namespace UnityEngine
{
    public static class Input
    {
        static readonly bool[] down = new bool[3];
        static readonly bool[] up = new bool[3];

        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get { return 0; } }

        public static bool GetMouseButtonDown(int button) { return down[button]; }
        public static bool GetMouseButtonUp(int button) { return up[button]; }

        // Host side: a press or release shows in the next frame, the Down/Up flags for that frame only.
        public static void PressMouse(int button) { down[button] = true; }
        public static void ReleaseMouse(int button) { up[button] = true; }

        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++) down[i] = up[i] = false;
        }

        internal static void Reset()
        {
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }
}
