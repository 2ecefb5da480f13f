using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

/// <summary>
/// Runs each NetCallable on a worker thread and hands its outcome to the handler on the main
/// thread: results wait in a queue that an updater object drains every frame. Only SuccessCallback
/// or FailCallback is called; handlers call FinalCallback themselves.
/// </summary>
public class ExecutionManager
{
    private static ExecutionManager instance_;

    private static ConcurrentQueue<Action> results_ = new ConcurrentQueue<Action>();

    private static ExecutionManagerUpdater updater_;

    // Tasks submitted and not yet handed back; Clear drops the results of older rounds.
    private int taskCount_;
    private int round_;

    public static ExecutionManager GetInstance()
    {
        if (instance_ == null)
        {
            instance_ = new ExecutionManager();
        }
        return instance_;
    }

    /// <summary>
    /// Creates the object whose Update hands results back, once per run of the engine.
    /// </summary>
    public void Init()
    {
        if (updater_ == null)
        {
            GameObject go = new GameObject("ExecutionManager");
            UnityEngine.Object.DontDestroyOnLoad(go);
            updater_ = go.AddComponent<ExecutionManagerUpdater>();
        }
    }

    /// <summary>
    /// Forgets the tasks in flight: their results are dropped when they arrive.
    /// </summary>
    public void Clear()
    {
        round_++;
        taskCount_ = 0;
    }

    public bool HasTask()
    {
        return taskCount_ > 0;
    }

    public virtual void SubmitAndManage(NetCallable callable, NetCallableHandler handler)
    {
        taskCount_++;
        int round = round_;
        ThreadPool.QueueUserWorkItem(state =>
        {
            NetResponse response = null;
            try
            {
                response = callable.Call();
            }
            catch (Exception e)
            {
                Debug.LogWarning("[ExecutionManager] " + e.GetBaseException().Message);
            }
            results_.Enqueue(() =>
            {
                if (round != round_)
                {
                    return;
                }
                taskCount_--;
                if (response != null)
                {
                    handler.SuccessCallback(response);
                }
                else
                {
                    handler.FailCallback();
                }
            });
        });
    }

    /// <summary>
    /// Main thread only: hands back every result that has arrived.
    /// </summary>
    public static void HandOver()
    {
        Action result;
        while (results_.TryDequeue(out result))
        {
            result();
        }
    }
}

/// <summary>
/// Calls ExecutionManager.HandOver each frame, so network callbacks run on the main thread.
/// </summary>
public class ExecutionManagerUpdater : MonoBehaviour
{
    void Update()
    {
        ExecutionManager.HandOver();
    }
}
