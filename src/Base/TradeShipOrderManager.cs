/*
 * Builds new trade orders from two config tables. Init splits order rows into rare and normal
 * lists, loads the prop rewards and reads three percentage tuning values. NewOrderJson picks
 * resources by player level, converts their value into coin and exp rewards scaled by the ship's
 * profit bonuses, optionally adds a prop, and returns the order as JSON for the server command.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Base
{
    public class TradeShipOrderManager : LMonoBehaviour
    {
        const string Config_Path = "GameConfigShipOrder";
        private const string Config_Prop_Path = "GameConfigOrderPropReward";

        public static TradeShipOrderManager Instance;

        List<TradeShipOrderConfig> configList = new List<TradeShipOrderConfig>();
        List<TradeShipOrderConfig> rareConfigList = new List<TradeShipOrderConfig>();

        /// <summary>
        /// Config values are stored as percentages and divided by 100 in Init, so a value of 80
        /// becomes 0.8.
        /// </summary>
        private float shipRewardMin;
        private float shipRewardMax;
        private float rareAppearRate;
        private List<OrderPropConfig> propConfigList = new List<OrderPropConfig>();

        public TradeShipOrderManager(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;

            EventNotificationCenter.GetInstance().AddListener("Manager_Init", Init);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        void Init()
        {
            var json = BJUtility.LoadJsonConfig(Config_Path).Get("root");
            for (int i = 0; i < json.GetLength(); i++)
            {
                var config = new TradeShipOrderConfig(json.Get(i));
                if (config.IsRare)
                {
                    rareConfigList.Add(config);
                }
                else
                {
                    configList.Add(config);
                }
            }

            shipRewardMin = GameConfigValuesManager.Instance.GetFloatValue("shipRewardMin") / 100f;
            shipRewardMax = GameConfigValuesManager.Instance.GetFloatValue("shipRewardMax") / 100f;
            rareAppearRate = GameConfigValuesManager.Instance.GetFloatValue("rareAppearRate") / 100f;

            json = BJUtility.LoadJsonConfig(Config_Prop_Path).Get("root");
            for (int i = 0; i < json.GetLength(); i++)
            {
                var config = new OrderPropConfig(json.Get(i));
                propConfigList.Add(config);
            }
        }

        void Clear()
        {
            Instance = null;
            configList.Clear();
            rareConfigList.Clear();
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", Init);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }

        /// <summary>
        /// The level is derived from the exp passed in, which TradePanelController sets to the exp
        /// the player will have after the current reward.
        /// </summary>
        public JsonValue NewOrderJson(TradePortBuildingData data, int exp)
        {
            var lvConfig = PlayerLevelManager.Instance.GetPlayerLvConfigByExp(exp);

            #region 生成订单
            List<TradeShipOrderConfig> temp = new List<TradeShipOrderConfig>();

            //稀有
            bool isRare = Random.Range(0f, 1f) < rareAppearRate;
            // A rare row is attempted with probability rareAppearRate; a rate of 0 never produces
            // one.
            if (isRare)
            {
                var tempRare = rareConfigList.FindAll(c => 
                {
                    return c.LevelMin <= lvConfig.Level && c.LevelMax >= lvConfig.Level;
                });
                // RollOne can return null, e.g. when no rare row fits the level; the order then
                // consists of normal rows only.
                var list = RollHelper.RollOne(tempRare);
				if(list!=null)
				{
					temp.Add(list);
				}
            }

            //普通
            var tempNormal = configList.FindAll(c => 
            {
                return c.LevelMin <= lvConfig.Level && c.LevelMax >= lvConfig.Level;
            });
            // Normal rows fill the rest of the level's TradeNum, so with TradeNum 4 and one rare
            // row, three normal rows are rolled.
            var normalList = RollHelper.Roll(tempNormal, lvConfig.TradeNum - temp.Count);
            temp.AddRange(normalList);
            #endregion

            #region 奖励与消耗
            CostInfo costInfo = new CostInfo();
            for (int i = 0; i < temp.Count; i++)
            {
                var config = temp[i];
                // The integer Random.Range excludes its upper bound, so the + 1 makes MaxNum
                // reachable: MinNum 2 and MaxNum 5 give 2 to 5.
                var item = KnapsackItem.Create(config.Res, Random.Range(config.MinNum, config.MaxNum + 1));
                var resConfig = ResourcesManager.Instance.GetResourcesConfigById(item.GetItemType());
                costInfo.AddItem(item);
            }

            var reward = ResourcesManager.Instance.GetItemsReward(costInfo.GetItems());
            #endregion

            #region 道具
            var tempProp = propConfigList.FindAll(c => c.Level <= lvConfig.Level);
            var config2 = RollHelper.RollOne(tempProp);
            #endregion

            JsonValue json = new JsonValue();
            json.Add("resources", costInfo.ToJson());
            var shipConfig = TradeShipManager.Instance.GetConfig(data.ShipInfo.ShipId);
			// E.g. CoinMin 100, CoinMax 200, shipRewardMin 0.8 and shipRewardMax 1.2 give a draw
			// between 80 and 240; with CoinProfit 25 a draw of 160 becomes floor(160 × 1.25) =
			// 200. gainExp is computed the same way.
			json.Add("gainMoney", Mathf.FloorToInt(Random.Range(reward.CoinMin * shipRewardMin, reward.CoinMax * shipRewardMax) * (1 + shipConfig.CoinProfit/100f)));
			json.Add("gainExp", Mathf.FloorToInt(Random.Range(reward.ExpMin * shipRewardMin, reward.ExpMax * shipRewardMax) * (1 + shipConfig.ExpProfit/100f)));
			// The prop fields are written only when a prop row was rolled; with no row at or below
			// the player level they are left out.
			if(config2!=null)
			{
				json.Add("gainTool",config2.Item.GetItemType());
				json.Add ("gainToolNum", config2.Item.GetNum());
			}
            return json;
        }
    }
}
