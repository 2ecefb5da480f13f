/*
 * Models players and chat messages. BasePlayerInfo holds identity fields and checks them against
 * the local player and the configured system id. ChatInfo adds message text, time, flower count
 * and flags, and is built from the current time, a server JSON record, a locally sent message or
 * explicit fields. ToJson writes the keys the JSON constructor reads; SaveTime keeps the
 * millisecond timestamp, while Time is a DateTime built from seconds.
 */
using System;
namespace Base
{
    public class BasePlayerInfo
    {
        public BasePlayerInfo()
        {

        }
        public string GpId { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public int Level { get; set; }
        public bool IsSend { get; set; }

        public bool IsSelf()
        {
            return GpId.Equals(PlayerInfo.GetInstance().GetGpId());
        }
        /// <summary>
        /// 是否系统信息
        /// </summary>
        /// <returns></returns>
        public bool IsSystem()
        {
            return GpId.Equals(GameConfigValuesManager.Instance.GetStrValue("systemGpId"));
        }

    }

    public class ChatInfo : BasePlayerInfo
    {
        public string Message;
        public DateTime Time;
        public bool IsSend;
        /// <summary>
        /// 被鲜花的次数
        /// </summary>
        public int Flower;

        public bool IsNew;
        /// <summary>
        /// 修改后需要保存的时间（点击鲜花后，客户端会模拟出服务器推送，但是时间改变了，有了新的时间）
        /// </summary>
        public long SaveTime;

        public ChatInfo()
        {
            // Defaults Time to the current game time; CreateSelfPMChatInfo starts from this
            // constructor.
            Time = ParseTime(GameManager.GetInstance().GetCurrentTime());
        }

        /// <summary>
        /// 系统消息格式
        /// {
        /// "gpId":"10000111",
        /// "name":"MG_NAME_CYCLE_1000011",
        /// "icon":"pic_0",
        /// "level":0,
        /// "time":1457864075000,
        /// "message":[ 
        /// {"lang":"zh-CN","value":"entry_1_title"},
        /// {"lang":"en-US","value":"entry_1_title"}
        /// ],
        /// "gmtId":"1000011"}
        /// </summary>
        /// <param name="json"></param>
        /// <param name="isSend"></param>
        public ChatInfo(JsonValue json, bool isSend = false)
        {
            GpId = json.Get("gpId").GetString();
            Name = json.Get("name").GetString();
            Icon = json.Get("icon").GetString();
            Level = json.Get("level").GetInt();
            // Player messages arrive base64-encoded, while system messages carry an array of
            // per-language texts that SetMessage resolves.
            if (!IsSystem())
            {
                Message = BJUtility.DecodeBase64(json.Get("message").GetString());
            }
            else
            {
                JsonValue strJsonArray = json.Get("message");
                SetMessage(strJsonArray);
            }

            SaveTime = json.Get("time").GetLong();
            // The JSON time is in milliseconds and is kept unchanged in SaveTime; Time converts it
            // as seconds, so 1457864075000 becomes 1457864075.
            Time = ParseTime(json.Get("time").GetLong() / 1000);
            IsSend = isSend;
            Flower = json.Get("flower").GetInt();
        }

        //玩家发言//发送聊天
        public ChatInfo(string msg)
        {
            GpId = PlayerInfo.GetInstance().GetGpId();
            Icon = PlayerInfo.GetInstance().GetIcon();
            Name = PlayerInfo.GetInstance().GetName();
            Level = (int)PlayerLevelManager.Instance.GetCurrentLevel();
            Time = Timer.ConvertIntDateTime(GameManager.GetInstance().GetCurrentTime());
            // Game time is in seconds here, so it is multiplied by 1000 to match the millisecond
            // SaveTime read from JSON.
            SaveTime = GameManager.GetInstance().GetCurrentTime() * 1000;
            Message = msg;
            IsSend = true;
        }
        /// <summary>
        /// 通用初始化方法
        /// </summary>
        /// <param name="GpId"></param>
        /// <param name="Name"></param>
        /// <param name="Icon"></param>
        /// <param name="Level"></param>
        /// <param name="Message"></param>
        /// <param name="friendInfo"></param>
        public ChatInfo(string GpId, string Name, string Icon, int Level, string Message = null, ChatInfo friendInfo = null)
        {
            this.GpId = GpId;
            this.Name = Name;
            this.Icon = Icon;
            this.Level = Level;
            this.Message = Message;
            Time = Timer.ConvertIntDateTime(GameManager.GetInstance().GetCurrentTime());
            SaveTime = GameManager.GetInstance().GetCurrentTime() * 1000;
        }

        /// <summary>
        /// Builds a private message sent by the local player to friendInfo. The identity fields
        /// hold the friend's details, and IsSend marks the message as outgoing, which
        /// ChatFriendItem uses to show the local player instead.
        /// </summary>
        public static ChatInfo CreateSelfPMChatInfo(string msg, BasePlayerInfo friendInfo)
        {
            ChatInfo info = new ChatInfo();
            info.Message = msg;
            info.GpId = friendInfo.GpId;
            info.Icon = friendInfo.Icon;
            info.Name = friendInfo.Name;
            info.Level = friendInfo.Level;
            info.Time = info.ParseTime(GameManager.GetInstance().GetCurrentTime());
            info.SaveTime = GameManager.GetInstance().GetCurrentTime() * 1000;
            info.IsSend = true;
            return info;
        }

        private DateTime ParseTime(long longTime)
        {
            DateTime time = Timer.ConvertIntDateTime(longTime);
            return time;
        }

        /// <summary>
        /// 反箱化
        /// </summary>
        /// <returns></returns>
        public JsonValue ToJson()
        {
            JsonValue json = new JsonValue();
            json.Add("gpId", GpId);
            json.Add("name", Name);
            json.Add("icon", Icon);
            json.Add("level", Level);
            // SaveTime, not Time, is written, so the millisecond value from the server or from a
            // local send survives a round trip.
            json.Add("time", SaveTime);
            json.Add("flower", Flower);
            json.Add("message", BJUtility.EncodeBase64(Message));
            // IsSend is written as 1 or 0; the JSON constructor takes isSend as a parameter rather
            // than reading this key.
            json.Add("IsSend", IsSend ? 1 : 0);
            return json;

        }

        public void SetMessage(JsonValue json)
        {
            string str = LanguageManager.GetInstance().GetLanguage();
            for (int i = 0; i < json.GetLength(); i++)
            {
                // Only the entry whose lang equals the current language is used, and in that case
                // Name is also run through LanguageTool. If no entry matches, Message and Name are
                // left unchanged.
                if (json.Get(i).Get("lang").GetString().Equals(str))
                {
                    Message = json.Get(i).Get("value").GetString();
                    Name = LanguageTool.GetText(Name);
                }
            }
        }
    }
}
