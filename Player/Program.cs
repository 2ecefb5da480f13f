// The start: loads the first scene and runs the engine stand-in's frames; typed lines from stdin run between frames.
// Usage: Player [first scene] [--trace]   (--trace prints Awake, OnEnable, Start, the first Update and scene loads)
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

class Program
{
    const string FirstScene = "SystemStartup";

    // The typed commands: the first word of a line, then the rest of it.
    static readonly Dictionary<string, Action<string>> Commands = new Dictionary<string, Action<string>>
    {
        { "quit", rest => Application.Quit() },
        { "click", rest => Click(rest) },
        { "type", rest => Type(rest) },
        { "screen", rest => Print(Find(rest.Length > 0 ? rest.Trim('"') : "UI Root"), 0) },
        { "tap", rest => Tap(rest) },
        { "drag", rest => Drag(rest) },
        { "pinch", rest => Pinch(rest) },
        { "wait", rest => Wait(Number(rest)) },
    };

    static readonly Stopwatch clock = Stopwatch.StartNew();
    static double last;

    static void Main(string[] args)
    {
        string scene = FirstScene;
        foreach (string a in args)
        {
            if (a == "--trace") Frames.Trace = line => Console.WriteLine("[frame " + Time.frameCount + " t=" + Time.time.ToString("0.00") + "] " + line);
            else scene = a;
        }

        BlockingCollection<string> lines = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.Add("quit");
        });
        reader.IsBackground = true;
        reader.Start();

        Scenes.Load(scene);
        while (!Application.quitRequested)
        {
            string line;
            while (!Application.quitRequested && lines.TryTake(out line)) Run(line);
            if (Application.quitRequested) break;
            Frame();
        }
    }

    // One frame of the time passed since the last (0.1 s at most), then a pause that holds the frame rate.
    static void Frame()
    {
        double now = clock.Elapsed.TotalSeconds;
        Frames.Step((float)Math.Min(now - last, 0.1));
        last = now;
        int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
        int wait = (int)((last + 1.0 / fps - clock.Elapsed.TotalSeconds) * 1000);
        if (wait > 0) Thread.Sleep(wait);
    }

    // wait SECONDS: frames run for that time (one at least) before the next line is read.
    static void Wait(float seconds)
    {
        double end = clock.Elapsed.TotalSeconds + seconds;
        do Frame(); while (clock.Elapsed.TotalSeconds < end && !Application.quitRequested);
    }

    static void Run(string line)
    {
        line = line.Trim();
        if (line.Length == 0) return;
        int space = line.IndexOf(' ');
        string name = space < 0 ? line : line.Substring(0, space);
        string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
        Action<string> command;
        if (Commands.TryGetValue(name, out command)) command(rest);
        else Console.WriteLine("unknown command: " + name);
    }

    // click PATH: a pointer's press, release and click on the active object at PATH (names from a scene root).
    static void Click(string path)
    {
        path = path.Trim('"');
        GameObject go = Find(path);
        if (go == null) Console.WriteLine("no active object " + path);
        else if (!UICamera.Click(go)) Console.WriteLine("not clickable: " + path);
    }

    // type PATH TEXT (PATH in quotes when it holds spaces): the input is selected and cleared, gets TEXT, then Enter.
    static void Type(string rest)
    {
        int end = rest.StartsWith("\"") ? rest.IndexOf('"', 1) : rest.IndexOf(' ');
        if (end < 0) end = rest.Length;
        string path = rest.Substring(0, end).Trim('"');
        string text = end < rest.Length ? rest.Substring(end + 1).TrimStart() : "";
        GameObject go = Find(path);
        UIInput input = go == null ? null : go.GetComponent<UIInput>();
        if (input == null) { Console.WriteLine("no input at " + path); return; }
        UICamera.Click(go);
        UICamera.Type(new string('\b', input.value.Length) + text + "\n");
    }

    // tap TARGET [SECONDS]: the pointer pressed over TARGET, held SECONDS (a frame when left out; 1.6 is a long press), let go.
    static void Tap(string rest)
    {
        string target;
        float hold = Hold(rest, out target);
        if (!Point(target)) return;
        Input.PressMouse(0);
        Wait(hold);
        Input.ReleaseMouse(0);
        Wait(0.1f);
    }

    // drag TARGET [SECONDS] -> TARGET: pressed over the first (held SECONDS first: a long press lifts a building),
    // moved over frames (4 pixels at most a frame, as a finger) to the second, let go there.
    static void Drag(string rest)
    {
        int arrow = rest.IndexOf("->");
        if (arrow < 0) { Console.WriteLine("usage: drag TARGET [SECONDS] -> TARGET"); return; }
        string from;
        float hold = Hold(rest.Substring(0, arrow), out from);
        string to = rest.Substring(arrow + 2).Trim();
        Vector3 end;
        GameObject over;
        if (!Aim(to, out end, out over) || !Point(from)) return;
        Vector3 start = Input.mousePosition;
        Input.PressMouse(0);
        Wait(hold);
        int steps = Math.Max(10, (int)(Vector2.Distance(start, end) / 4));
        for (int i = 1; i <= steps; i++)
        {
            Input.mousePosition = Vector3.Lerp(start, end, (float)i / steps);
            Frame();
        }
        UICamera.PointAt(over);
        Input.ReleaseMouse(0);
        Wait(0.1f);
    }

    // pinch PIXELS: two fingers about the middle of the screen, moved PIXELS apart (together when negative) over frames, lifted.
    static void Pinch(string rest)
    {
        float pixels = Number(rest);
        Vector2 middle = new Vector2(Screen.width / 2f, Screen.height / 2f);
        float gap = 200 + Math.Max(0, -pixels);
        for (int i = 0; i <= 10; i++)
        {
            Vector2 half = new Vector2(0, (gap + pixels * i / 10f) / 2);
            Input.SetTouches(middle - half, middle + half);
            Frame();
        }
        Input.SetTouches();
        Wait(0.1f);
    }

    static float Number(string text)
    {
        float n;
        return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out n) ? n : 0;
    }

    // The seconds at the end of "TARGET [SECONDS]" (0: a frame), and the TARGET before them.
    static float Hold(string text, out string target)
    {
        text = text.Trim();
        int space = text.LastIndexOf(' ');
        float seconds;
        if (space > 0 && !text.EndsWith("\"") && !text.EndsWith(")")
            && float.TryParse(text.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
        {
            target = text.Substring(0, space).Trim();
            return seconds;
        }
        target = text;
        return 0;
    }

    // The pointer over TARGET, and UICamera told which UI object it is over (none for the world).
    static bool Point(string target)
    {
        Vector3 screen;
        GameObject ui;
        if (!Aim(target, out screen, out ui)) return false;
        Input.mousePosition = screen;
        UICamera.PointAt(ui);
        return true;
    }

    // A TARGET on the screen: a world point "(x,y,z)" as the main camera sees it, or a PATH (in quotes when it
    // holds spaces): a UI object where the UI camera shows it, a world object at the middle of its collider as the
    // main camera sees it. ui is the UI object, or null.
    static bool Aim(string target, out Vector3 screen, out GameObject ui)
    {
        screen = Vector3.zero;
        ui = null;
        target = target.Trim().Trim('"');
        Vector3 point;
        Camera cam;
        if (target.StartsWith("("))
        {
            string[] xyz = target.Trim('(', ')').Split(',');
            if (xyz.Length != 3) { Console.WriteLine("not a point: " + target); return false; }
            point = new Vector3(Number(xyz[0]), Number(xyz[1]), Number(xyz[2]));
            cam = Camera.main;
        }
        else
        {
            GameObject go = Find(target);
            if (go == null) { Console.WriteLine("no active object " + target); return false; }
            Collider col = go.GetComponent<Collider>();
            point = col != null ? col.bounds.center : go.transform.position;
            if (go.GetComponentInParent<UIRoot>() != null) ui = go;
            cam = ui != null ? UICamera.mainCamera : Camera.main;
        }
        Vector3 view = cam == null || !cam.enabled ? Vector3.zero : cam.WorldToViewportPoint(point);
        if (cam == null || !cam.enabled || view.x < 0 || view.x > 1 || view.y < 0 || view.y > 1 || (!cam.orthographic && view.z <= 0))
        {
            Console.WriteLine("no camera sees " + target);
            return false;
        }
        screen = cam.WorldToScreenPoint(point);
        return true;
    }

    // The active object at PATH, names from a scene root down; "Name[n]" is the n-th active one of that name among
    // its siblings (from 1).
    static GameObject Find(string path)
    {
        List<Transform> roots = new List<Transform>();
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            if (t.parent == null) roots.Add(t);
        return Find(roots, path.Trim('/').Split('/'), 0);
    }

    static GameObject Find(IEnumerable<Transform> level, string[] parts, int i)
    {
        string name = parts[i];
        int n = 0, nth = 0;
        int open = name.LastIndexOf('[');
        if (open > 0 && name.EndsWith("]") && int.TryParse(name.Substring(open + 1, name.Length - open - 2), out nth)) name = name.Substring(0, open);
        foreach (Transform t in level)
        {
            if (t.name != name || !t.gameObject.activeInHierarchy || (nth > 0 && ++n != nth)) continue;
            GameObject found = i == parts.Length - 1 ? t.gameObject : Find(Children(t), parts, i + 1);
            if (found != null || nth > 0) return found;
        }
        return null;
    }

    static IEnumerable<Transform> Children(Transform t)
    {
        foreach (Transform child in t) yield return child;
    }

    // screen [PATH]: the active objects under the UI Root (or PATH, as Scene/Building), one a line, indented by depth,
    // with their labels' text and their sliders' and bars' values.
    static void Print(GameObject go, int depth)
    {
        if (go == null || !go.activeSelf) return;
        UILabel label = go.GetComponent<UILabel>();
        UIProgressBar bar = go.GetComponent<UIProgressBar>();
        Console.WriteLine(new string(' ', depth * 2) + go.name + (label != null ? ": " + label.text : bar != null ? ": " + bar.value.ToString("0.00", CultureInfo.InvariantCulture) : ""));
        foreach (Transform child in go.transform) Print(child.gameObject, depth + 1);
    }
}
