/*
 * Routes server push messages through the global event center under the name "PROTOCOL_MSG_" plus
 * the numeric type. Listeners register per short message type. OnMessage reads each array
 * element's "type" field and broadcasts that element to the listeners of that type.
 */
using UnityEngine;

public class MessageManager : MonoBehaviour
{
    private const string PREFIX_MSG_TYPE = "PROTOCOL_MSG_";

    public static MessageManager Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    public void AddListener(short msgType, EventNotificationCenter.Callback<JsonValue> onMessage)
    {
        EventNotificationCenter.GetInstance().AddListener<JsonValue>(PREFIX_MSG_TYPE + msgType, onMessage);
    }

    public void RemoveListener(short msgType, EventNotificationCenter.Callback<JsonValue> onMessage)
    {
        // Removes only when the event name is already in the table.
        if(EventNotificationCenter.GetInstance().eventTable.ContainsKey(PREFIX_MSG_TYPE + msgType))
        {
            EventNotificationCenter.GetInstance().RemoveListener<JsonValue>(PREFIX_MSG_TYPE + msgType, onMessage);
        }
    }

    /// <summary>
    /// 收到消息
    /// </summary>
    public bool OnMessage(JsonValue json)
    {
        for (int i = 0; i < json.GetLength(); i++)
        {
            short type = (short)json.Get(i).Get("type").GetInt();
            JsonValue msgJson = json.Get(i);
            EventNotificationCenter.GetInstance().Broadcast<JsonValue>(PREFIX_MSG_TYPE + type, msgJson);
        }

        // Checked only after the loop, so an empty array broadcasts nothing and returns false.
        if (json.IsNull() || json.GetLength() == 0)
        {
            return false;
        }

        return true;
    }
}
