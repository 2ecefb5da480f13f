/*
 * Holds one row of the player level config: required exp, reward, icon names, per-building open
 * counts and several numeric values. Load must run before the getters are used. The rewardInfo,
 * openBuilding and dstWeight values arrive as JSON strings and are decoded by
 * JsonUtility.ToObjectFromJS, while icon is read directly as an array.
 */
using System.Collections.Generic;
using System.Text;

namespace Base
{
    public class PlayerLevelConfig
    {
        /// <summary>
        /// Maps a building config id to the num given for it in openBuilding; it is filled by Load.
        /// </summary>
        private Dictionary<int, int> openBuildDic = new Dictionary<int, int>();

        public PlayerLevelConfig() { }
        public void Load(JsonValue json)
        {
            Level = json.Get("level").GetInt();
            Exp = json.Get("exp").GetInt();//玩家当前等级所需经验
            Reward = new RewardInfo();
            Reward.InitInfo(JsonUtility.ToObjectFromJS(json.Get("rewardInfo").GetString()));
            JsonValue iconConfig = json.Get("icon");
            iconList = new List<string>();
            for (int i = 0; i < iconConfig.GetLength(); i++)
            {
                iconList.Add(iconConfig.Get(i).GetString());
            }

            // Each element of the decoded openBuilding array is an object with id and num; a
            // repeated id makes Dictionary.Add throw.
            JsonValue buildConfig = JsonUtility.ToObjectFromJS(json.Get("openBuilding").GetString());
            for (int i = 0, length = buildConfig.GetLength(); i < length; i++)
            {
                openBuildDic.Add(buildConfig.Get(i).Get("id").GetInt(),
                               buildConfig.Get(i).Get("num").GetInt());
            }

            OrderNum = json.Get("buildOrderNum").GetInt();
            TaskValue = json.Get("taskExp").GetFloat();
            TaskRate = json.Get("taskRate").GetFloat();
            TradeNum = json.Get("tradeNum").GetInt();
            WorkExp = json.Get("workExp").GetFloat();

            DstWeight = new List<int>();
            // dstWeight is decoded, then copied into the fresh list created just above.
            JsonUtility.CopyJsonToIntList(JsonUtility.ToObjectFromJS(json.Get("dstWeight").GetString()), DstWeight);


        }

        /// <summary>
        /// 玩家等级
        /// </summary>
        /// <value>The level.</value>
        public int Level { get; private set; }
        /// <summary>
        /// 玩家当前等级所需经验
        /// </summary>
        /// <value>The exp.</value>
        public int Exp { get; private set; }
        /// <summary>
        /// 玩家等级对应的奖励
        /// </summary>
        /// <value>The reward.</value>
        public RewardInfo Reward { get; private set; }
        /// <summary>
        /// 玩家当前等级开放建筑数量上限
        /// </summary>
        /// <returns>The open build dic.</returns>
        public Dictionary<int, int> GetOpenBuildDic()
        {
            return openBuildDic;
        }
        /// <summary>
        /// 玩家头像
        /// </summary>
        /// <value>The icon list.</value>
        public List<string> iconList { get; private set; }

        /// <summary>
        /// These properties come from the JSON keys buildOrderNum, taskExp, taskRate, workExp,
        /// tradeNum and dstWeight, in that order.
        /// </summary>
        public int OrderNum { get; private set; }
        public float TaskValue { get; private set; }
        public float TaskRate { get; private set; }
        public float WorkExp { get; private set; }

        public int TradeNum { get; private set; }
        public List<int> DstWeight { get; private set; }

        public int GetBuildLimitCountById(int configId)
        {
            // A building absent from openBuilding gets 0. With openBuilding {5: 2}, id 5 gives 2
            // and id 7 gives 0.
            int buildCount = 0;
            if (openBuildDic.ContainsKey(configId))
            {
                buildCount = openBuildDic[configId];
            }
            return buildCount;
        }
    }
}
