/*
 * Handles the reply to a blocking socket command. Success and failure each run the base handling,
 * then a FinalCallback that overrides the base version and only checks whether the execution
 * manager has a task.
 */
using UnityEngine;

public class BlockCallableHandler : SimpleCallableHandler
{
    public BlockCallableHandler(SocketNetCommand command)
        : base(command)
    {

    }

    public override void SuccessCallback(NetResponse response)
    {
        base.SuccessCallback(response);
        FinalCallback();
    }

    public override void FailCallback()
    {
        base.FailCallback();
        FinalCallback();
    }

    public override void FinalCallback()
    {
        if (ExecutionManager.GetInstance().HasTask())
        {
            return;
        }
    }
}
