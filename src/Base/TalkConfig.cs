/*
 * Holds one dialog line read from a JSON row. ChatID groups lines into a conversation, Sort orders
 * them within it, and Pos picks the speaker side.
 */
using UnityEngine;

namespace Base
{
    public class TalkConfig
    {
        public TalkConfig(JsonValue json)
        {
            ChatID = json.Get("chatId").GetInt();
            RoleID = json.Get("roleId").GetInt();
            Message = json.Get("message").GetString();
            Sort = json.Get("sort").GetInt();
            // The integer is cast to TalkPos without a range check.
            Pos = (TalkPos)json.Get("pos").GetInt();
        }

        public int ChatID { get; private set; }
        public int RoleID { get; private set; }
        public string Message { get; private set; }
        public int Sort { get; private set; }
        public TalkPos Pos { get; private set; }
    }
}
