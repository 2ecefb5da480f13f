// Stands in for UnityEngine.Input: the pointer state that Player feeds between frames, and the fingers of a touch screen.
namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        static readonly bool[] down = new bool[3];
        static readonly bool[] up = new bool[3];
        static readonly bool[] held = new bool[3];
        static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get { return touches.Length; } }

        public static bool GetMouseButton(int button) { return held[button]; }
        public static bool GetMouseButtonDown(int button) { return down[button]; }
        public static bool GetMouseButtonUp(int button) { return up[button]; }
        public static Touch GetTouch(int index) { return touches[index]; }

        // Host side: a press or release shows in the next frame, the Down/Up flags for that frame only.
        public static void PressMouse(int button) { down[button] = held[button] = true; }
        public static void ReleaseMouse(int button) { up[button] = true; held[button] = false; }

        // Host side: the fingers on the screen from now on (none: all lifted).
        public static void SetTouches(params Vector2[] positions)
        {
            touches = new Touch[positions.Length];
            for (int i = 0; i < positions.Length; i++) touches[i].position = positions[i];
        }

        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++) down[i] = up[i] = false;
        }

        internal static void Reset()
        {
            EndFrame();
            for (int i = 0; i < 3; i++) held[i] = false;
            touches = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }
}
