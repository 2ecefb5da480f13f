/*
 * Parses one festival event entry from the event config table into an event id, activity id,
 * opening level, two resource lists and a reward. Load must run before any getter. The three
 * GetFirst methods read the first produced resource, the first exchangeable resource and the first
 * build reward type, and return 0 when the list is empty.
 */
using System.Collections.Generic;

namespace Base
{
    //节日活动的配置
    public class FestivalConfig
    {
        /// <summary>
        /// Filled by Load. Only the first entry is read in this class.
        /// </summary>
        private List<int> produceResList = new List<int>();
        private List<int> exchangeResList = new List<int>();

        public FestivalConfig()
        {
        }

        public void Load(JsonValue json)
        {
            BJDebug.LogCG(this, JsonUtility.ToString(json));
            //加载配置
            ID = json.Get("eventId").GetInt();
            ActiveID = json.Get("activeId").GetInt();
            OpenLevel = json.Get("openLevel").GetInt();

            // produceExtra, allowExchange and rewardInfo hold JSON text inside a string field, so
            // each one is parsed a second time before use.
            JsonValue tempJson = JsonUtility.ToObjectFromJS(json.Get("produceExtra").GetString());
            BJDebug.LogCG(this, JsonUtility.ToString(tempJson));
            for (int i = 0, max = tempJson.GetLength(); i < max; i++)
            {
                produceResList.Add(tempJson.Get(i).GetInt());
            }

            tempJson = JsonUtility.ToObjectFromJS(json.Get("allowExchange").GetString());
            BJDebug.LogCG(this, JsonUtility.ToString(tempJson) + ",Length:" + tempJson.GetLength());
            for (int i = 0, max = tempJson.GetLength(); i < max; i++)
            {
                exchangeResList.Add(tempJson.Get(i).GetInt());
            }

            tempJson = JsonUtility.ToObjectFromJS(json.Get("rewardInfo").GetString());
            Reward = new RewardInfo();
            Reward.InitInfo(tempJson);
        }

        public int ID { get; private set; }
        public int ActiveID { get; private set; }
        public int OpenLevel { get; private set; }
        public RewardInfo Reward { get; private set; }

        public int GetFirstProduceRes()
        {
            return produceResList.Count > 0 ? produceResList[0] : 0;
        }

        public int GetFirstExchangeRes()
        {
            return exchangeResList.Count > 0 ? exchangeResList[0] : 0;
        }

        public int GetFirstBuildId()
        {
            // Reward is only assigned by Load, so this needs Load to have run first.
            return Reward.GetBuildItems().Count > 0 ? Reward.GetBuildItems()[0].GetItemType() : 0;
        }
    }
}
