// The start: loads the first scene and runs the engine stand-in's frames; typed lines from stdin run between frames.
// Usage: Player [first scene] [--trace]   (--trace prints Awake, OnEnable, Start, the first Update and scene loads)
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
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
        { "screen", rest => Print(GameObject.Find("UI Root"), 0) },
    };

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
        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        while (!Application.quitRequested)
        {
            string line;
            while (!Application.quitRequested && lines.TryTake(out line)) Run(line);
            if (Application.quitRequested) break;
            double now = clock.Elapsed.TotalSeconds;
            Frames.Step((float)Math.Min(now - last, 0.1));
            last = now;
            int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
            int wait = (int)((last + 1.0 / fps - clock.Elapsed.TotalSeconds) * 1000);
            if (wait > 0) Thread.Sleep(wait);
        }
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
        GameObject go = GameObject.Find("/" + path);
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
        GameObject go = GameObject.Find("/" + path);
        UIInput input = go == null ? null : go.GetComponent<UIInput>();
        if (input == null) { Console.WriteLine("no input at " + path); return; }
        UICamera.Click(go);
        UICamera.Type(new string('\b', input.value.Length) + text + "\n");
    }

    // screen: the active objects under the UI Root, one a line, indented by depth, with their labels' text.
    static void Print(GameObject go, int depth)
    {
        if (go == null || !go.activeSelf) return;
        UILabel label = go.GetComponent<UILabel>();
        Console.WriteLine(new string(' ', depth * 2) + go.name + (label != null ? ": " + label.text : ""));
        foreach (Transform child in go.transform) Print(child.gameObject, depth + 1);
    }
}
