using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A run of the program kept apart from the others: frames from zero, a writable folder of its own,
/// the server stand-in in the load balancer's place; at the end the requests still in flight and the
/// event listeners the run added (the managers stay subscribed) are dropped, and the folder goes.
/// </summary>
public class Sandbox : IDisposable
{
    public readonly GameServer Server = new GameServer();
    private readonly string dir_ = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    private readonly int slbPort_;
    private readonly Dictionary<string, Delegate> listeners_ = new Dictionary<string, Delegate>(EventNotificationCenter.GetInstance().eventTable);

    public Sandbox()
    {
        Frames.Reset();
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA", dir_);
        Server.Start(0);
        slbPort_ = PlatformMetaData.Instance.slbPort;
        PlatformMetaData.Instance.slbPort = Server.Port;
    }

    /// <summary>The program quits: its requests in flight, its world and the listeners it added go; the folder and the server stay.</summary>
    public void Quit()
    {
        ExecutionManager.GetInstance().Clear();
        AsyncExecutionManager.GetInstance().Clear();
        Frames.Reset();
        EventNotificationCenter.GetInstance().eventTable.Clear();
        foreach (KeyValuePair<string, Delegate> pair in listeners_)
        {
            EventNotificationCenter.GetInstance().eventTable.Add(pair.Key, pair.Value);
        }
        // The guide's event hook, which subscribes once per process, goes with its listeners.
        typeof(Base.GuideEventHandler).GetField("mInstance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }

    public virtual void Dispose()
    {
        Quit();
        PlatformMetaData.Instance.slbPort = slbPort_;
        Server.Stop();
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA", null);
        if (Directory.Exists(dir_))
        {
            Directory.Delete(dir_, true);
        }
    }
}
