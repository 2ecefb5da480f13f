/// <summary>
/// Pairs a long time value with a text; Create fills both, and only this class or a subclass can
/// set them afterwards.
/// </summary>
public class Message
{

    public Message()
    {
    }

    public static Message Create(long time, string text)
    {
        return new Message(){ Time = time, Text = text };
    }

    public long Time { get; protected set; }

    public string Text { get; protected set; }
}
