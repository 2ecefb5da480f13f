/// <summary>
/// One request: the command code, the body, where to send it, and whether the body and the reply
/// travel zipped.
/// </summary>
public class NetRequest
{
    public short Code;
    public string Body;
    public string IP;
    public int Port;

    private bool isRequestZip_;
    private bool isResponseZip_;
    private bool isDevelop_;

    public void SetRequestZip(bool isZip)
    {
        isRequestZip_ = isZip;
    }

    public bool IsRequestZip()
    {
        return isRequestZip_;
    }

    public void SetResponseZip(bool isZip)
    {
        isResponseZip_ = isZip;
    }

    public bool IsResponseZip()
    {
        return isResponseZip_;
    }

    /// <summary>
    /// In develop mode each request and its reply are logged.
    /// </summary>
    public void SetDevelop(bool isDevelop)
    {
        isDevelop_ = isDevelop;
    }

    public bool IsDevelop()
    {
        return isDevelop_;
    }
}
