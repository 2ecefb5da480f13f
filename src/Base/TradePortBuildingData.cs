/*
 * Holds a trade port's bought flag, ship and current order, and derives from them one
 * TradePortState, reported to listeners through OnStateChange. The constructor parses the
 * building's JSON; OnStart computes the first state, listens for level-ups while closed, then adds
 * the TradePortModel. Each server reply for purchase, ship completion, order refresh or clearing,
 * and trading updates ShipInfo or TradeInfo and calls RefreshState. That method may start
 * coroutines on the building that wait for the build countdown, the order refresh time or the
 * trading animation, then call RefreshState again or send the next request.
 */
using UnityEngine;
using System.Collections;

namespace Base
{
    public class TradePortBuildingData : BuildingData
    {
        public TradePortBuildingData(Building b, BuildingInfo info) : base(b, info) 
        {
            // Any value other than 1 counts as not bought.
            isBuy = InfoJson.Get("isBuy").GetInt() == 1;

            JsonValue shipJson = InfoJson.Get("shipInfo");
            // Both objects exist even without shipInfo JSON, left empty in that case.
            ShipInfo = new TradeShipInfo();
            TradeInfo = new TradeInfo();
            if (shipJson != null && shipJson.GetLength() > 0)
            {
                ShipInfo.Refresh(shipJson);
                if (shipJson.Get("tradeInfo").GetLength() > 0)
                {
                    // false keeps the refresh time just read from the server instead of restarting
                    // it from now.
                    RefreshTradeOrder(shipJson.Get("tradeInfo"), false);
                }
            }
        }
        
        public TradeShipInfo ShipInfo { get; private set; }
        public TradeInfo TradeInfo { get; private set; }


        private bool isBuy;
        public EventNotificationCenter.Callback<TradePortState, TradePortState> OnStateChange;
        public TradePortState CurrentState
        {
            get { return _currentState; }
            private set
            {
                // Assigning the same state returns here without notifying.
                if (value == _currentState)
                {
                    return;
                }
                if (OnStateChange != null)
                {
                    // Listeners run before the field changes, so inside the callback CurrentState
                    // still returns the old state.
                    OnStateChange(_currentState, value);
                }
                _currentState = value;
            }
        }

        private TradePortModel tradeModel;
        private TradePortState _currentState;
        private bool addLevelUpListener;
        /// <summary>
        /// Set while a build countdown runs, so only one runs.
        /// </summary>
        private bool createCountDownRunning;
        public override void Clear()
        {
            base.Clear();

            // Drops the level-up listener so the event center stops calling OnLevelUp after
            // clearing.
            RemoveLevelUpListener();
        }


        #region 建筑状态

        public void OnStart()
        {
            RefreshState();
            
            // Only a port that starts closed waits for level-ups; the flag lets
            // RemoveLevelUpListener remove only a listener that was added.
            if (CurrentState == TradePortState.Closed)
            {
                //等级改变
                addLevelUpListener = true;
                EventNotificationCenter.GetInstance().AddListener<int, int>("player_level_up", OnLevelUp);
            }

            // tradeModel is still null during the RefreshState above, so that first call never
            // picks Trading.
            tradeModel = TradePortModel.Add(this);
        }

        private void OnLevelUp(int pre, int cur)
        {
            // With OpenLevel 10, reaching level 10 removes the listener and recomputes the state;
            // lower levels keep waiting.
            if (cur >= build.config.OpenLevel)
            {
                RemoveLevelUpListener();
                RefreshState();
            }
        }

        void RemoveLevelUpListener()
        {
            if (addLevelUpListener)
            {
                addLevelUpListener = false;
                EventNotificationCenter.GetInstance().RemoveListener<int, int>("player_level_up", OnLevelUp);
            }
        }

        /// <summary>
        /// Branches are tested in order and the first match wins, so a missing level hides
        /// everything below it and a playing animation outranks ship and order checks.
        /// </summary>
        public void RefreshState() //状态刷新
        {
            // In visit mode anything short of a bought port with a stocked ship shows as Closed,
            // and no coroutine or request is started.
            if(GlobalConfig.isVisitModel)
            {
                int h_level = FriendManager.Instance.BaseVisitInfo.Level;
                if (h_level < build.config.OpenLevel)
                {
                    CurrentState = TradePortState.Closed;
                }
                else if (!isBuy)
                {
                    CurrentState = TradePortState.Closed;
                }
                else if (ShipInfo == null || ShipInfo.ShipId <= 0 || ShipInfo.Count <= 0)
                {
                    CurrentState = TradePortState.Closed;//不显示船
                }
                else if (!ShipInfo.IsCreate)
                {
                    CurrentState = TradePortState.CreateShip;//显示船
                }
                else
                {
                    CurrentState = TradePortState.Standby;//标记出来
                }
            }
            else
            {
                if (PlayerLevelManager.Instance.GetCurrentLevel() < build.config.OpenLevel)
                {
                    CurrentState = TradePortState.Closed;
                }
                else if (!isBuy)
                {
                    CurrentState = TradePortState.Locked;
                }
                else if (tradeModel != null && tradeModel.IsPlaying)
                {
                    CurrentState = TradePortState.Trading;
                    // The coroutine polls until the animation stops, then calls RefreshState
                    // again.
                    build.StartCoroutine(_WaitTradingAnimEnd());
                }
                else if (ShipInfo == null || ShipInfo.ShipId <= 0)
                {
                    CurrentState = TradePortState.Free;
                }
                else if (ShipInfo.Count <= 0)
                {
                    CurrentState = TradePortState.Trash;
                }
                else if (!ShipInfo.IsCreate)
                {
                    // CreateSpendTime is reset from the ship's config each time this branch is
                    // reached.
                    int createTime = TradeShipManager.Instance.GetConfig(ShipInfo.ShipId).CreateTime;
                    ShipInfo.CreateSpendTime = createTime;
                    // Repeated RefreshState calls would otherwise start more countdowns;
                    // _StartCountDown clears the flag when it ends.
                    if (!createCountDownRunning)
                    {
                        createCountDownRunning = true;
                        build.StartCoroutine(_StartCountDown());
                    }
                    CurrentState = TradePortState.CreateShip;
                }
                else if (TradeInfo.Cost == null || TradeInfo.Cost.GetItems().Count == 0)
                {
                    CurrentState = TradePortState.RefreshTradeOrder;//自动刷新订单
                    // The coroutine waits until ShipInfo.RefreshTime, then requests a new order
                    // unless the state changed meanwhile.
                    build.StartCoroutine(_RefreshTradeOrder());
                }
                else
                {
                    CurrentState = TradePortState.Standby;//可交易
                }

            }
        }

        #endregion

        public void OnModelClick()
        {
            if (tradeModel != null)
            {
                tradeModel.OnModelClick();
            }
        }


        //建筑购买
        public void SendOpenCommand()
        {
            SocketNetCommand command = new SocketNetCommand(
                (short)NetProtocol.ON_BUY_PORT,
                delegate(JsonValue json) {
                    RewardManager.Instance.ProcessCurrency(json, null, null);
                    // Marking the port bought lets the following RefreshState move past Locked.
                    isBuy = true;
                    RefreshState();
                },
                null);
            command.AddField("buildId", Id);
            SocketDelayManager.Instance.SendDelay(command, false);
        }

        //造船时间
        IEnumerator _StartCountDown()
        {
            do
            {
                // Recomputed every 0.1 s from server time; the body runs at least once, so a build
                // end already past ends the loop after one wait.
                ShipInfo.RemainingTime = ShipInfo.BuildEndTime - GameManager.GetInstance().GetCurrentTime();
                yield return new WaitForSeconds(0.1f);
            } while (ShipInfo.RemainingTime > 0);

            createCountDownRunning = false;
            // IsCreate may have turned true meanwhile, for example through a diamond build, and
            // then no completion is sent.
            if (!ShipInfo.IsCreate)
            {
                SendCreateCompleteCommand();
            }
        }

        private void SendCreateCompleteCommand()
        {
            SocketNetCommand command = new SocketNetCommand(
                (short)NetProtocol.ON_CREATE_SHIP_COMPLETE,
                OnShipCompleted,
                OnShipCompletedError);
            command.AddField("buildId", Id);
            // The first order is built locally from the current exp and sent with the completion.
            command.AddField("tradeInfo", TradeShipOrderManager.Instance.NewOrderJson(this, KnapsackManager.Instance.GetExp()));
            command.AddField("operateTime", ShipInfo.RefreshTime);
            SocketDelayManager.Instance.SendDelay(command, false);
        }

        private void OnShipCompleted(JsonValue json)
        {
            ShipInfo.IsCreate = true;
            // true restarts the refresh timer from now plus the ship's configured RefreshTime.
            RefreshTradeOrder(json.Get("tradeInfo"), true);
            ShipInfo.SetCount(json.Get("shipInfo").Get("count").GetInt());
            RefreshState();
            RewardManager.Instance.ProcessCurrency(json, null, null);
            TaskEventManager.Instance.OnCreateShip();
        }

        /// <summary>
        /// On failure the ship reverts to not created, and the next RefreshState starts the countdown again.
        /// </summary>
        private void OnShipCompletedError(JsonValue json)
        {
            ShipInfo.IsCreate = false;
            // Holding the flag true during this RefreshState keeps it from starting a countdown
            // here; resetting it afterwards lets a later call reaching CreateShip start one.
            createCountDownRunning = true;
            RefreshState();
            createCountDownRunning = false;
        }

        //钻石造船
        public void SendDiamondCreateShip()
        {
            SocketNetCommand command = new SocketNetCommand(
                (short)NetProtocol.ON_CREATE_SHIP_IMME,
                OnShipCompleted,
                OnShipCompletedError);
            command.AddField("buildId", Id);
            command.AddField("operateTime", GameManager.GetInstance().GetCurrentTime());
            command.AddField("tradeInfo", TradeShipOrderManager.Instance.NewOrderJson(this, KnapsackManager.Instance.GetExp()));
            SocketDelayManager.Instance.SendDelay(command, false);
        }

        //是否立即清空订单
        public void ClearTradeOrder(SystemDelegate.VoidDelegate onClearSuccess = null)
        {
            SocketNetCommand command = new SocketNetCommand(
                (short)NetProtocol.ON_CLEAR_ORDER,
                json =>
                {
                    // Example: now 1000 and configured RefreshTime 300 give 1300; the empty
                    // TradeInfo has no Cost, so RefreshState picks RefreshTradeOrder and its
                    // coroutine waits until 1300.
                    ShipInfo.RefreshTime = GameManager.GetInstance().GetCurrentTime() +
                                           TradeShipManager.Instance.GetConfig(ShipInfo.ShipId).RefreshTime;
                    TradeInfo = new TradeInfo();
                    RefreshState();

                    if (onClearSuccess != null)
                    {
                        onClearSuccess();
                    }
                }, null);
            command.AddField("buildId", Id);
            command.AddField("operateTime", GameManager.GetInstance().GetCurrentTime());
            SocketDelayManager.Instance.SendDelay(command, false);
        }

        public void RefreshTradeOrder(JsonValue json, bool refreshTime = true)
        {
            // Replaces both cost and reward with new objects.
            TradeInfo.Refresh(json);

            if (refreshTime)
            {
                ShipInfo.RefreshTime = GameManager.GetInstance().GetCurrentTime() +
                                       TradeShipManager.Instance.GetConfig(ShipInfo.ShipId).RefreshTime;
            }
        }

        //刷新订单 时间
        IEnumerator _RefreshTradeOrder()
        {
            // Ends when the state leaves RefreshTradeOrder or the refresh time arrives; the check
            // below tells the two apart.
            while (CurrentState == TradePortState.RefreshTradeOrder && ShipInfo.RefreshTime > GameManager.GetInstance().GetCurrentTime())
            {
                yield return new WaitForSeconds(0.1f);
            }

            if (CurrentState != TradePortState.RefreshTradeOrder)
            {
                yield break;
            }

            SendRefreshOrderCommand();
        }

        public void SendRefreshOrderCommand(SystemDelegate.VoidDelegate OnRefreshOrderSuccess = null)
        {
            // Built before sending; on success this same JSON is stored and the reply body is not
            // read.
            JsonValue tradeJson = TradeShipOrderManager.Instance.NewOrderJson(this, KnapsackManager.Instance.GetExp());
            SocketNetCommand command = new SocketNetCommand(
                (short)NetProtocol.ON_CREATE_ORDER,
                json =>
                {
                    // false leaves RefreshTime unchanged.
                    RefreshTradeOrder(tradeJson, false);
                    RefreshState();

                    if (OnRefreshOrderSuccess != null)
                    {
                        OnRefreshOrderSuccess();
                    }

                }, null);
            command.AddField("buildId", Id);
            command.AddField("tradeInfo", tradeJson);
            SocketDelayManager.Instance.SendDelay(command, false);
        }


        public void SendDiamondRefreshOrderCommand()
        {
            SocketNetCommand command = new SocketNetCommand(
                (short)NetProtocol.ON_DIAMOND_CREATE_ORDER,
                SendDiamondRefreshOrderCommandSuccess,
                null);
            command.AddField("buildId", Id);
            command.AddField("operateTime", GameManager.GetInstance().GetCurrentTime());
            command.AddField("tradeInfo", TradeShipOrderManager.Instance.NewOrderJson(this, KnapsackManager.Instance.GetExp()));
            SocketDelayManager.Instance.SendDelay(command, false);
        }

        private void SendDiamondRefreshOrderCommandSuccess(JsonValue json)
        {
            // Unlike the plain refresh, the order comes from the reply and the timer restarts.
            RefreshTradeOrder(json.Get("tradeInfo"), true);
            RefreshState();
            RewardManager.Instance.ProcessCurrency(json, null, null);
        }

        public void RefreshpShipInfo(JsonValue json)
        {
            ShipInfo.Refresh(json);
            // Forces the count to 1 whatever "count" Refresh read.
            ShipInfo.SetCount(1);
            RefreshState();
        }

        //结束交易
        public void StartTrading(JsonValue json)
        {
            // Applies the current order's reward and cost before the order is replaced below.
            RewardManager.Instance.ProcessCurrency(TradeInfo.Reward, TradeInfo.Cost, build.transform, null);
            if (tradeModel != null)
            {
                tradeModel.StartTrading();
            }
            
            // If the model is playing this picks Trading, and _WaitTradingAnimEnd recomputes the
            // state after the new order and count below are stored.
            RefreshState();
            RefreshTradeOrder(json.Get("tradeInfo"), true);
            ShipInfo.SetCount(json.Get("shipInfo").Get("count").GetInt());
        }


        IEnumerator _WaitTradingAnimEnd()
        {
            while (tradeModel != null && tradeModel.IsPlaying)
            {
                yield return new WaitForSeconds(0.1f);
            }

            RefreshState();
        }

    }

    /// <summary>
    /// With a ship id above 0, a Count of 0 or less puts an owned port into Trash, and IsCreate
    /// false into CreateShip.
    /// </summary>
    public class TradeShipInfo
    {
        public int ShipId;
        public long BuildEndTime;
        public long CreateSpendTime;
        public long RemainingTime;
        public bool IsCreate;
        public long RefreshTime;

        public int Count { get; private set; }

        public void Refresh(JsonValue json)
        {
            ShipId = json.Get("shipId").GetInt();
            BuildEndTime = json.Get("buildEndTime").GetInt();
            IsCreate = json.Get("isCreate").GetInt() == 1;
            SetCount(json.Get("count").GetInt());
            RefreshTime = json.Get("refreshTime").GetLong();
        }

        public void SetCount(int value)
        {
            Count = value;
        }
    }


    /// <summary>
    /// Cost comes from "resources"; the reward always holds item 101 with gainMoney and item 100003
    /// with gainExp, plus a tool item when its count is above 0.
    /// </summary>
    public class TradeInfo
    {
        public RewardInfo Reward { get; private set; }
        public CostInfo Cost { get; private set; }

        public void Refresh(JsonValue json)
        {
            // New objects on each call, so items from an earlier order never carry over.
            Cost = new CostInfo();
            Cost.InitInfo(json.Get("resources"));

            Reward = new RewardInfo();
            Reward.AddItem(KnapsackItem.Create(101, json.Get("gainMoney").GetInt()));
            Reward.AddItem(KnapsackItem.Create(100003, json.Get("gainExp").GetInt()));
            int tool = json.Get("gainToolNum").GetInt();
            // A zero or negative tool count adds no tool item.
            if (tool > 0)
            {
                Reward.AddItem(KnapsackItem.Create(json.Get("gainTool").GetInt(), tool));
            }
        }
    }
}
