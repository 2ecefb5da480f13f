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
        // click PATH, type PATH TEXT and screen come with the UI stand-in.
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
}
