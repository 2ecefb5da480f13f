using System.Collections.Generic;

/// <summary>
/// Runs its tasks one at a time, in order: a task waits while another is working, and
/// SubmitTask starts the next one.
/// </summary>
public class AsyncQueueExecutionManager : AsyncExecutionManager
{
    private static AsyncQueueExecutionManager instance_;

    private Queue<KeyValuePair<NetCallable, NetCallableHandler>> tasks_ = new Queue<KeyValuePair<NetCallable, NetCallableHandler>>();

    private bool isWorking_;

    public static new AsyncQueueExecutionManager GetInstance()
    {
        if (instance_ == null)
        {
            instance_ = new AsyncQueueExecutionManager();
        }
        return instance_;
    }

    public override void SubmitAndManage(NetCallable callable, NetCallableHandler handler)
    {
        tasks_.Enqueue(new KeyValuePair<NetCallable, NetCallableHandler>(callable, handler));
        if (!isWorking_)
        {
            SubmitTask();
        }
    }

    public void SetWorking(bool isWorking)
    {
        isWorking_ = isWorking;
    }

    /// <summary>
    /// Starts the next queued task; with none left the queue stops working.
    /// </summary>
    public void SubmitTask()
    {
        isWorking_ = tasks_.Count > 0;
        if (isWorking_)
        {
            KeyValuePair<NetCallable, NetCallableHandler> task = tasks_.Dequeue();
            base.SubmitAndManage(task.Key, task.Value);
        }
    }
}
