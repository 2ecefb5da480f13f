/// <summary>
/// Base of the Base *Server classes: each registers its codes with ServerManager and builds the
/// reply to a command locally. Handler calls Init first, fills mResult (sc 0 to begin with), and
/// passes it to mCmd.GetHandler().Response.
/// </summary>
public abstract class ServerRequestHandler
{
    protected SocketNetCommand mCmd;
    protected short mCode;
    protected JsonValue mResult;

    public abstract void Handler(SocketNetCommand netCmd);

    protected void AddHandler(int code)
    {
        ServerManager.Instance.handlerDict[(short)code] = this;
    }

    protected void Init(SocketNetCommand netCmd)
    {
        mCmd = netCmd;
        mCode = netCmd.GetCommandCode();
        mResult = new JsonValue();
        mResult.Add(NetStatus.ON_STATUS_CODE, 0);
    }
}
