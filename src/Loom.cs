using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// Runs work on a worker thread and hands actions back to the main thread, where Update of the
/// "Loom" object runs them.
/// </summary>
public class Loom : MonoBehaviour
{
    private static Loom current_ = null;
    private static readonly List<Action> actions_ = new List<Action>();

    /// <summary>
    /// Call from the main thread: it creates the Loom object on first use.
    /// </summary>
    public static void RunAsync(Action action)
    {
        if (current_ == null)
        {
            current_ = new GameObject("Loom").AddComponent<Loom>();
            DontDestroyOnLoad(current_.gameObject);
        }
        ThreadPool.QueueUserWorkItem(delegate(object state)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                BJDebug.LogError(e.ToString());
            }
        });
    }

    public static void QueueOnMainThread(Action action)
    {
        lock (actions_)
        {
            actions_.Add(action);
        }
    }

    void Update()
    {
        List<Action> run;
        lock (actions_)
        {
            run = new List<Action>(actions_);
            actions_.Clear();
        }
        foreach (Action action in run)
        {
            action();
        }
    }
}
