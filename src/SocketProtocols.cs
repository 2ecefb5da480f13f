/// <summary>
/// Shop codes that NetProtocol and MessageProtocol lack: the push (a "msg" entry of this type) that
/// reports a finished purchase. It follows the last MessageProtocol type.
/// </summary>
public static class SocketProtocols
{
    public const short SHOP_DO_BUY = 16;
}
