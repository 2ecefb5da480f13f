/*
 * Keeps trade-island configuration and per-player island state, and sends the network requests
 * that act on islands. The constructor subscribes to notification-center events: "Manager_Init"
 * loads the task cooldowns and the trade-type island configs, "fetch_player_info" fills the island
 * table from the player payload, "player_info_clear" empties it, and "Manager_Clear" tears
 * everything down and unsubscribes. Each request puts the island ID in nodeId and the order,
 * resource or treasure ID in sub. Its success callback applies local changes before it calls the
 * caller's callback.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Base
{
    public class TradeIslandManager : LMonoBehaviour
    {
        public static TradeIslandManager Instance;

        private const string CONFIG_MAP_PATH = "GameConfigWorldMap";
        //key -> id
        private Dictionary<int, TradeIslandConfig> configDic = new Dictionary<int, TradeIslandConfig>();
        /// <summary>
        /// Island state keyed by island ID, filled from server data through AddInfo.
        /// </summary>
        private Dictionary<int, TradeIslandInfo> infoDic = new Dictionary<int, TradeIslandInfo>();
        /// <summary>
        /// Null until InitConfig runs. After that it holds one value per element of the
        /// "TradeIslandTaskCD" config array, in the config's order.
        /// </summary>
        public List<long> TaskCdList
        {
            get;
            private set;
        }
        public TradeIslandManager(LSharpBehavior behavior) :
            base(behavior)
        {
            Instance = this;

            EventNotificationCenter.GetInstance().AddListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
            EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().AddListener("player_info_clear", ClearPlayerInfo);
        }

        private void InitConfig()
        {
            // A new list is made on each init, so repeated "Manager_Init" events replace the
            // cooldowns rather than append to them.
            TaskCdList = new List<long>();
            JsonValue taskCdValue = GameConfigValuesManager.Instance.GetValue("TradeIslandTaskCD");
            for (int i = 0; i < taskCdValue.GetLength(); i++)
            {
                TaskCdList.Add(taskCdValue.Get(i).GetLong());
            }

            // Cleared first so that re-initialising does not make Dictionary.Add throw on IDs that
            // are already loaded.
            configDic.Clear();
			JsonValue values = BJUtility.LoadJsonConfig (CONFIG_MAP_PATH).Get("root");
			for(int i = 0; i < values.GetLength(); i++)
			{
                TradeIslandConfig config = new TradeIslandConfig(values.Get(i));
                // Only entries of type Trade are kept. Other world-map entries are parsed and then
                // dropped, so GetConfig reports them as missing.
                if (config.Type == IslandType.Trade)
                {
                    configDic.Add(config.ID, config);
                }
			}
        }

        /// <summary>
        /// Appends without clearing first. For an ID already present, AddInfo keeps the older
        /// entry, so old data is only dropped through "player_info_clear" or Clear.
        /// </summary>
        void LoadNetInfo(JsonValue json)
        {
            JsonValue jv = json.Get("islandTradeInfo");
            for (int i = 0; i < jv.GetLength(); i++)
            {
                AddInfo(jv.Get(i));
            }
        }

        public void AddInfo(JsonValue json)
        {
            TradeIslandInfo info = new TradeIslandInfo(json);
            // Duplicate IDs are ignored: the first info stored for an ID stays, and later JSON for
            // that ID is discarded rather than merged.
            if (!infoDic.ContainsKey(info.ID))
            {
                infoDic.Add(info.ID, info);
            }
        }

        private void ClearPlayerInfo()
        {
            infoDic.Clear();
        }

        void Clear()
        {
            Instance = null;
            ClearPlayerInfo();
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", InitConfig);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
            EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", LoadNetInfo);
            EventNotificationCenter.GetInstance().RemoveListener("player_info_clear", ClearPlayerInfo);
        }

        public TradeIslandConfig GetConfig(int id)
        {
            TradeIslandConfig config = null;
            // A missing ID logs an error and returns null instead of throwing, so callers must
            // check for null.
            if (!configDic.ContainsKey(id))
            {
                BJDebug.LogError(string.Format("Get Trade Island By ID: cannot find ID {0} ", id));
            }
            else
            {
                config = configDic[id];
            }
            return config;
        }

		#region 信息

		public TradeIslandInfo GetInfo (int id)
		{           
            // Unlike GetConfig, this indexer throws KeyNotFoundException for an unknown ID.
            // TradeIslandClearCD looks the island up here, so it inherits that behaviour.
            return infoDic[id];
		}
		
		#endregion

        #region 完成订单

        public void TradeIslandCompletedOrder(TradeIslandInfo island, TradeIslandOrderInfo order, SystemDelegate.VoidDelegate onSuccess, Transform anchor)
        {
            // On success the island's favor rises by one, and the order's reward and cost are
            // applied with anchor as the on-screen origin. The island is then refreshed from the
            // response's "changeIsland" object. Server errors go to OnSendError.
            SocketNetCommand request = new SocketNetCommand((short)NetProtocol.ON_TRADE_ISLAND_ORDER_COMPLETED, (json) =>
                {
                    island.FavorAdd(1);
                    RewardManager.Instance.ProcessCurrency(order.Reward, order.Cost, anchor);
                    island.Update(json.Get("changeIsland"));
                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                },
                OnSendError);
            request.AddField("nodeId", island.ID);
            request.AddField("sub", order.ID);
            SocketManager.GetInstance().Send(request);
        }

        void OnSendError(JsonValue json)
        {
            int sc = json.Get("sc").GetInt();
        }

        #endregion

        #region 刷新订单

        public void TradeIslandRefreshOrder(TradeIslandInfo island, TradeIslandOrderInfo order, SystemDelegate.VoidDelegate onSuccess)
        {
            // Only the island is refreshed from the response. No currency is processed locally and
            // no error handler is given.
            SocketNetCommand request = new SocketNetCommand((short)NetProtocol.ON_TRADE_ISLAND_ORDER_REFRESH, (json) =>
            {
                island.Update(json.Get("changeIsland"));
                if (onSuccess != null)
                {
                    onSuccess();
                }
            },
            null);
            request.AddField("nodeId", island.ID);
            request.AddField("sub", order.ID);
            SocketManager.GetInstance().Send(request);
        }

        #endregion

        #region 清理CD
        /// <summary>
        /// Shared by the three clear-cooldown wrappers below, which differ only in the type code
        /// they pass and in which local object has its cooldown cleared. Currency changes are read
        /// straight from the response JSON. The island is found by ID through GetInfo, so it must
        /// already be in infoDic.
        /// </summary>
        void TradeIslandClearCD(int islandId, int sub, int type, SystemDelegate.NetDelegate onSuccess)
        {
            SocketNetCommand request = new SocketNetCommand((short)NetProtocol.ON_TRADE_ISLAND_CLEAR_CD, (json) =>
                {
                    RewardManager.Instance.ProcessCurrency(json);
                    GetInfo(islandId).Update(json.Get("changeIsland"));
                    if (onSuccess != null)
                    {
                        onSuccess(json);
                    }
                },
                null);
            request.AddField("nodeId", islandId);
            request.AddField("sub", sub);
            request.AddField("type", type);
            SocketManager.GetInstance().Send(request);
        }

        public void TradeIslandClearOrderCD(TradeIslandInfo island, TradeIslandOrderInfo order, SystemDelegate.VoidDelegate onSuccess)
        {
            // Passes type code 6, then clears the order's local cooldown once the server accepts
            // the request.
            TradeIslandClearCD(island.ID, order.ID, 6, (json) =>
                {
                    order.ClearCD();
                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                });
        }

        public void TradeIslandClearResCD(TradeIslandInfo island, TradeIslandResInfo res, SystemDelegate.VoidDelegate onSuccess)
        {
            // Same flow, with type code 7 and the resource's cooldown.
            TradeIslandClearCD(island.ID, res.ID, 7, (json) =>
            {
                res.ClearCD();
                if (onSuccess != null)
                {
                    onSuccess();
                }
            });
        }

        public void TradeIslandClearTreasureCD(TradeIslandInfo island, TreasureInfo trea, SystemDelegate.VoidDelegate onSuccess)
        {
            // Same flow, with type code 8 and the treasure's cooldown.
            TradeIslandClearCD(island.ID, trea.ID, 8, (json) =>
            {
                trea.ClearCD();
                if (onSuccess != null)
                {
                    onSuccess();
                }
            });
        }
        #endregion

        #region 购买

        public void TradeIslandBuyRes(TradeIslandInfo island, TradeIslandResInfo res, SystemDelegate.VoidDelegate onSuccess, Transform anchor)
        {
            // The reward is built locally as one unit of the resource's configured item, charged
            // at the configured cost, instead of being read from the response. RefreshUpdateTime
            // then restarts the resource's timer. The request carries type 1, while
            // TradeIslandBuyTreasure sends type 2 on the same protocol.
            SocketNetCommand request = new SocketNetCommand((short)NetProtocol.ON_TRADE_ISLAND_BUY, (json) =>
                {
                    RewardInfo reward = new RewardInfo();
                    reward.AddItem(KnapsackItem.Create(res.Config.ID, 1));
                    RewardManager.Instance.ProcessCurrency(reward, res.Config.Cost, anchor);
                    res.RefreshUpdateTime();
                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                },
                OnSendError);
            request.AddField("nodeId", island.ID);
            request.AddField("sub", res.ID);
            request.AddField("type", 1);
            SocketManager.GetInstance().Send(request);
        }
        public void TradeIslandBuyTreasure(TradeIslandInfo island, TreasureInfo trea, SystemDelegate.VoidDelegate onSuccess, Transform anchor)
        {
            SocketNetCommand request = new SocketNetCommand((short)NetProtocol.ON_TRADE_ISLAND_BUY, (json) =>
            {
                // Currency changes here come from the response. For Box treasures a reward mask
                // also opens, with its quality taken from the drop config for the treasure's
                // config ID. Other treasure types get no popup.
                trea.RefreshUpdateTime();
                RewardManager.Instance.ProcessCurrency(json);
                if (trea.Config.Type == TreasureType.Box)
                {
                    RewardInfo reward = RewardInfo.Create(json);
                    ClickRewardController ctrl = ClickRewardController.CreateMask(reward, null);
                    DropConfig config = DropManager.Instance.GetConfig(trea.Config.ID);
                    ctrl.InitBox(config.Quality);
                }
                if (onSuccess != null)
                {
                    onSuccess();
                }
            },
                OnSendError);
            request.AddField("nodeId", island.ID);
            request.AddField("sub", trea.ID);
            request.AddField("type", 2);
            SocketManager.GetInstance().Send(request);
        }

        #endregion

    }
}
