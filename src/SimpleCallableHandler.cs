/// <summary>
/// Default network callback handler bound to one command. Success passes the response body to the
/// command's Response. Failure builds a local timeout error JSON with status code -2000 and passes
/// it the same way. FinalCallback marks the command done.
/// </summary>
public class SimpleCallableHandler : NetCallableHandler
{
    protected SocketNetCommand command_;

    public SimpleCallableHandler(SocketNetCommand command)
    {
        command_ = command;
    }

    public virtual void SuccessCallback(NetResponse response)
    {
        command_.Response(response.Body);
    }

    public virtual void FailCallback()
    {
        Error(ErrorStatus.ON_TIMEOUT);
    }

    public virtual void FinalCallback()
    {
        command_.isDone = true;
    }

    protected void Error(string errorStr)
    {
        JsonValue jsonData = new JsonValue();
        // Stores the localised text for the error key instead of the key itself.
        jsonData.Add(NetStatus.ON_ERROR_MSG, LanguageManager.GetInstance().GetText(errorStr));
        jsonData.Add(NetStatus.ON_STATUS_CODE, -2000);
        command_.Response(JsonUtility.ToString(jsonData));
        BJDebug.Log("[SimpleCallableHandler] net has a error: " + errorStr);
    }
}
