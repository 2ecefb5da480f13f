/*
 * Reads one fund level entry: the activity it belongs to, the required player level, and a diamond
 * reward whose amount comes from the reward field.
 */
using UnityEngine;

namespace Base
{
    public class FundConfig
    {
        public FundConfig()
        {
        }

        public void Load(JsonValue json)
        {
            //加载配置
            ActiveID = json.Get("activeId").GetInt();
            Level = json.Get("level").GetInt();
            Item = KnapsackItem.Create(BaseKnapsackType.Diamond, json.Get("reward").GetInt());
        }

        public int ActiveID { get; private set; }
        public int Level { get; private set; }
        public KnapsackItem Item { get; private set; }
    }
}
