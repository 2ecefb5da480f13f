/// <summary>
/// The executor for non-blocking commands: the same worker threads and main-thread hand-back as
/// ExecutionManager, with its own count of tasks in flight.
/// </summary>
public class AsyncExecutionManager : ExecutionManager
{
    private static AsyncExecutionManager instance_;

    public static new AsyncExecutionManager GetInstance()
    {
        if (instance_ == null)
        {
            instance_ = new AsyncExecutionManager();
        }
        return instance_;
    }
}
