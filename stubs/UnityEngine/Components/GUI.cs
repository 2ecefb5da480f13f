// Stand-in for the engine's immediate-mode GUI (GUI, GUIStyle, GUISkin): styles keep their settings and a
// window runs its contents; nothing is drawn and no pointer drags a window.
namespace UnityEngine
{
    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static GUISkin skin { get; set; } = new GUISkin();
        public static Color color { get; set; } = Color.white;

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            func(id);
            return clientRect;
        }

        public static void DragWindow(Rect position)
        {
        }
    }

    public class GUISkin
    {
        public GUIStyle label { get; set; } = new GUIStyle();
    }

    public class GUIStyle
    {
        public GUIStyle()
        {
            normal = new GUIStyleState();
        }

        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState { textColor = other.normal.textColor };
            alignment = other.alignment;
        }

        public GUIStyleState normal { get; set; }
        public TextAnchor alignment { get; set; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }
}
