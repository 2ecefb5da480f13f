/*
 * Handles the reply to a queued socket command. On success it first clears the queue manager's
 * working flag. Both success and failure then run the base handling and ask the queue manager to
 * submit its next task.
 */
using UnityEngine;

public class AsyncQueueCallableHandler : SimpleCallableHandler
{
    public AsyncQueueCallableHandler(SocketNetCommand command) : base(command)
    {
    }

    public override void SuccessCallback(NetResponse response)
    {
        BJDebug.LogCG("[AsyncQueueCallableHandler] SuccessCallback");
        AsyncQueueExecutionManager.GetInstance().SetWorking(false);
        base.SuccessCallback(response);
        FinalCallback();
    }

    public override void FailCallback()
    {
        BJDebug.LogCG("[AsyncQueueCallableHandler] FailCallback");
        base.FailCallback();
        FinalCallback();
    }

    public override void FinalCallback()
    {
        AsyncQueueExecutionManager.GetInstance().SubmitTask();
    }
}
