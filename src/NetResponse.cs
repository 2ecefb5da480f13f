/// <summary>
/// The reply to one NetRequest: the body as the server sent it, unzipped.
/// </summary>
public class NetResponse
{
    public string Body;

    public NetResponse(string body)
    {
        Body = body;
    }
}
