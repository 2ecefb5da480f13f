/*
 * Drives the trade order panel for one trade-port ship at a time: it shows the ship's profit
 * bonuses and transport count, lets the player page between ports that are idle or waiting for a
 * new order, and delivers the current order. Create instantiates the prefab and calls Init, which
 * builds the page list, shows the chosen port and starts the _RefreshTime coroutine. That
 * coroutine polls the port state every 0.1 s and switches between the countdown view and the order
 * view, which RefreshOrder fills and slides in through CostShow. Delivery sets isDeliver, which
 * stops the polling and further order refreshes, sends the order, plays CostHide and then closes
 * the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Basic;

namespace Base
{
    public class TradePanelController : LMonoBehaviour
    {
        private const string GUI_PATH = "TradePanel";
        /// <summary>
        /// Set in the constructor and cleared in OnDestroy; TradePanelShipItem reaches the panel
        /// through it, so it is null while no panel exists.
        /// </summary>
        public static TradePanelController Instance { get; private set; }

        #region 控件
        private UILabel coinValue;
        private UILabel expValue;
        private UILabel refreshTimeValue;
        private UILabel transportNumValue;
        private TweenColor tNumTween;
        private TweenColor tNameTween;

        private GameObject lBtn;
        private GameObject rBtn;

        private GameObject refreshBtn;
        private GameObject clearCdBtn;
        private KnapsackItemController clearCdCost;

        private UIGridEx rewardGrid;

        private UIGridEx costGrid;
        private UILabel refreshTimeLabel;
        private Transform curtainTrans;
        #endregion

        /// <summary>
        /// Threshold read from the game config value "TradeHitNum"; RefreshShip makes the transport
        /// count pulse when the ship's count is at or below it.
        /// </summary>
        private int hitNum;

        private TradePortBuildingData curData;

        /// <summary>
        /// Set by SendTrade and never reset in this class; once true it ends the _RefreshTime loop,
        /// makes RefreshOrder return early and makes further delivery clicks do nothing.
        /// </summary>
        private bool isDeliver = false;

        /// <summary>
        /// Rest positions captured in the constructor before any tween runs; CostShow and CostHide
        /// offset from them (grid 700 to the right, curtain 200 up) and return to them.
        /// </summary>
        private Vector3 costGridPos;
        private Vector3 curtainPos;
        /// <summary>
        /// The slide sequence last started; CostShow pauses it before building a new one so two
        /// sequences do not move the same transforms at once.
        /// </summary>
        private Holoville.HOTween.Sequence lastAnim;

        /// <summary>
        /// Time left until the order refresh ends, in the units of GetCurrentTime; written each
        /// tick by the coroutine while the port is in RefreshTradeOrder and read by OnClearCdClick.
        /// It can go below zero, and only the displayed text is clamped to 0.
        /// </summary>
        private long _refreshRemainingTime = 0;

        /// <summary>
        /// Fills the static texts, caches controls and wires buttons. The grid item callbacks read
        /// curData, so the grids must not be resized before Init sets it.
        /// </summary>
        public TradePanelController(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;

            mBehavior.GetLabel("Title_Label").text = LanguageTool.GetText(LanguageTradeKey.trade_ship_title);
            mBehavior.GetLabel("Coin_Label").text = LanguageTool.GetText(LanguageTradeKey.trade_details_coin_label);
            mBehavior.GetLabel("Exp_Label").text = LanguageTool.GetText(LanguageTradeKey.trade_details_exp_label);
            mBehavior.GetLabel("Refresh_Time_Label").text = LanguageTool.GetText(LanguageTradeKey.trade_details_refresh_time_label);
            mBehavior.GetLabel("Transport_Num_Label").text = LanguageTool.GetText(LanguageTradeKey.trade_details_transport_num_label);

            var refreshLabel = mBehavior.GetLabel("RefreshBtn_Label");
            refreshLabel.text = LanguageTool.GetText(LanguageTradeKey.trade_details_refresh_order);
            UIHelper.SetGreenBtnLabel(refreshLabel);

            var cdLabel = mBehavior.GetLabel("ClearCdBtn_Label");
            cdLabel.text = LanguageTool.GetText(LanguageTradeKey.trade_details_refresh_order_immediate);
            UIHelper.SetPurpleBtnLabel(cdLabel);

            var chageLabel = mBehavior.GetLabel("ChangeBtn_Label");
            chageLabel.text = LanguageTool.GetText(LanguageTradeKey.trade_details_changebtn_label);
            UIHelper.SetYellowBtnLabel(chageLabel);

            var deliverLabel = mBehavior.GetLabel("DeliverBtn_Label");
            deliverLabel.text = LanguageTool.GetText(LanguageTradeKey.trade_deliver);
            UIHelper.SetYellowBtnLabel(deliverLabel);

            coinValue = mBehavior.GetLabel("Coin_Value");
            expValue = mBehavior.GetLabel("Exp_Value");
            refreshTimeValue = mBehavior.GetLabel("Refresh_Time_Value");
            transportNumValue = mBehavior.GetLabel("Transport_Num_Value");

            lBtn = mBehavior.GetCtrl("L_Btn");
            rBtn = mBehavior.GetCtrl("R_Btn");

            refreshBtn = mBehavior.GetCtrl("RefreshBtn");
            clearCdBtn = mBehavior.GetCtrl("ClearCdBtn");
            clearCdCost = LSharpHelper.GetLSharp<KnapsackItemController>(mBehavior.GetCtrl("ClearCdCost"));

            rewardGrid = mBehavior.GetChildComponent<UIGridEx>("Reward_Grid");
            rewardGrid.onInitializeItem = OnInitializeRewardItem;

            costGrid = mBehavior.GetChildComponent<UIGridEx>("Cost_Grid");
            costGrid.onInitializeItem = OnInitializeCostItem;
            costGridPos = costGrid.transform.localPosition;

            refreshTimeLabel = mBehavior.GetLabel("RefreshTimeLabel");
            curtainTrans = mBehavior.GetCtrl("Cost_Curtain").transform;
            curtainPos = curtainTrans.localPosition;
            
            EventDelegate.Add(lBtn.GetComponent<UIButton>().onClick, OnLeftClick);
            EventDelegate.Add(rBtn.GetComponent<UIButton>().onClick, OnRightClick);

            EventDelegate.Add(mBehavior.GetBtn("RefreshBtn").onClick, OnRefreshClick);
            EventDelegate.Add(mBehavior.GetBtn("ClearCdBtn").onClick, OnClearCdClick);

            // The panel is ended through its parent UIComponent before the ship panel is opened
            // for the same port.
            EventDelegate.Add(mBehavior.GetBtn("ChangeBtn").onClick, () => 
            {
                mBehavior.GetComponentInParent<UIComponent>().End();
                TradeShipPanelController.Create(curData);
            });
            EventDelegate.Add(mBehavior.GetBtn("DeliverBtn").onClick, OnDeliverClick);

            tNumTween = transportNumValue.GetComponent<TweenColor>();
            tNameTween = mBehavior.GetCtrl("Transport_Num_Label").GetComponent<TweenColor>();

            hitNum = GameConfigValuesManager.Instance.GetIntValue("TradeHitNum");
        }

        /// <summary>
        /// Entry point: instantiates the "TradePanel" prefab, takes its controller (whose
        /// constructor has already set Instance) and calls Init with the chosen port.
        /// </summary>
        public static void Create(TradePortBuildingData data)
        {
            var ctrl = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            var panel = LSharpHelper.GetLSharp<TradePanelController>(ctrl);
            panel.Init(data);
        }

        #region Normal
        /// <summary>
        /// Ports the arrow buttons page through, in the order BuildingManager returns them; filled
        /// once in Init, so a port that changes state later stays in the list.
        /// </summary>
        List<TradePortBuildingData> dataList = new List<TradePortBuildingData>();

        /// <summary>
        /// Only ports in Standby or RefreshTradeOrder are pageable. RefreshShip runs before the
        /// coroutine starts, so curData is set before the coroutine first reads it.
        /// </summary>
        void Init(TradePortBuildingData data)
        {
            var buildings = BuildingManager.Instance.GetBuildingsByType((int)BuildingType.TradePort);
            for (int i = 0; i < buildings.Count; i++)
            {
                var temp = (TradePortBuildingData)buildings[i].data;
                if(temp.CurrentState == TradePortState.Standby || temp.CurrentState == TradePortState.RefreshTradeOrder)
                    dataList.Add(temp);
            }

            RefreshShip(data);
            mBehavior.StartCoroutine(_RefreshTime());
        }

        public override void OnDestroy()
        {
            Instance = null;
            base.OnDestroy();
        }

        /// <summary>
        /// MakePixelPerfect under a free aspect gives the icon its native size; switching to
        /// BasedOnWidth and then setting the width to 56 scales the height so that native aspect
        /// ratio is kept.
        /// </summary>
        void OnInitializeRewardItem(GameObject obj, int index)
        {
            var ctrl = LSharpHelper.GetLSharp<KnapsackItemController>(obj);
			ctrl.Refresh(curData.TradeInfo.Reward.GetItems()[index],true);
			ctrl.icon.keepAspectRatio = UIWidget.AspectRatioSource.Free;
			ctrl.icon.MakePixelPerfect();
			ctrl.icon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
			ctrl.icon.width = 56;
		}

        void OnInitializeCostItem(GameObject obj, int index)
        {
            var ctrl = LSharpHelper.GetLSharp<TradeOrderCostItem>(obj);
            ctrl.Refresh(curData.TradeInfo.Cost.GetItems()[index]);
        }

        /// <summary>
        /// Steps one place left in dataList from curData's position. PageBtnActive hides the left
        /// arrow at index 0 and the right arrow at the last index, which keeps both steps inside
        /// the list; e.g. with three ports and curData at 0, only the right arrow shows and it
        /// moves to index 1.
        /// </summary>
        void OnLeftClick()
        {
            int index = dataList.IndexOf(curData);
            RefreshShip(dataList[index - 1]);
        }

        void OnRightClick()
        {
            int index = dataList.IndexOf(curData);
            RefreshShip(dataList[index + 1]);
        }

        void PageBtnActive()
        {
            int index = dataList.IndexOf(curData);
            lBtn.SetActive(index != 0);
            rBtn.SetActive(index < dataList.Count - 1);
        }

        /// <summary>
        /// Only asks the port data to drop its order; the panel changes view when the coroutine
        /// notices the new state.
        /// </summary>
        void OnRefreshClick()
        {
            curData.ClearTradeOrder();
        }

        /// <summary>
        /// Opens the diamond dialog priced by the remaining time cast to int, handing it the port's
        /// SendDiamondRefreshOrderCommand as its action.
        /// </summary>
        void OnClearCdClick()
        {
            BuyPanelController.CreateDiamondTime(LanguageTool.GetText(LanguageTradeKey.trade_refresh_order),
                TimeCostType.TradeOrderRefresh, (int)_refreshRemainingTime, curData.SendDiamondRefreshOrderCommand);
        }

        /// <summary>
        /// If CostCheck returns true the order is sent at once; SendTrade is also passed to
        /// CostCheck as its callback.
        /// </summary>
        void OnDeliverClick()
        {
            if (isDeliver)
                return;

            if (RewardManager.Instance.CostCheck(curData.TradeInfo.Cost, true, SendTrade))
            {
                SendTrade();
            }
        }
        #endregion

        /// <summary>
        /// Public so ship items can switch ports. On the first call, from Init, curData is still
        /// null so the close-up stays put; later calls move it to the new building with the
        /// producer's own offset, centre and duration before the labels are filled from that ship's
        /// config.
        /// </summary>
        public void RefreshShip(TradePortBuildingData data)
        {
            if (curData != null)
            {
                var panel = mBehavior.GetComponent<CloseUpMaskLayerProducer>();
                panel.MoveTo(data.build.gameObject,
                    data.build.gameObject.transform.position + panel.buildOffset,
                    panel.TargetCenter.position,
                    panel.duration);
            }

            curData = data;
            var shipConfig = TradeShipManager.Instance.GetConfig(curData.ShipInfo.ShipId);

            coinValue.text = GlobalFormat.PercentAddFormat(shipConfig.CoinProfit);
            expValue.text = GlobalFormat.PercentAddFormat(shipConfig.ExpProfit);
            refreshTimeValue.text = Timer.GetFormatCostTime(shipConfig.RefreshTime);
            transportNumValue.text = data.ShipInfo.Count.ToString();
            
            // E.g. with hitNum 3, a count of 5 stops both tweens and sets the labels white, while
            // a count of 3 enables them and plays the colour tween forward.
            if (data.ShipInfo.Count > hitNum)
            {
                tNumTween.enabled = false;
                tNameTween.enabled = false;
                tNumTween.value = Color.white;
                tNameTween.value = Color.white;
            }
            else
            {
                tNumTween.enabled = true;
                tNameTween.enabled = true;
                tNumTween.PlayForward();
            }

            // Runs after curData is replaced, since it looks up curData's index.
            PageBtnActive();
        }

        /// <summary>
        /// Called by the coroutine when the state becomes anything other than RefreshTradeOrder;
        /// resizing the reward grid makes OnInitializeRewardItem fill one slot per reward item.
        /// </summary>
        void RefreshOrder()
        {
            if (isDeliver)
                return;

            rewardGrid.Resize(curData.TradeInfo.Reward.GetItems().Count);
            CostShow();
        }

        /// <summary>
        /// Snaps the grid to its rest position, raises the curtain 200 over 0.5 s and then slides
        /// the grid 700 to the right over 0.6 s; onHideCompleted runs when the whole 1.1 s sequence
        /// completes.
        /// </summary>
        void CostHide(SystemDelegate.VoidDelegate onHideCompleted)
        {
            costGrid.transform.localPosition = costGridPos;

            lastAnim = new Holoville.HOTween.Sequence(new Holoville.HOTween.SequenceParms().OnComplete(() => {
                if (onHideCompleted != null)
                    onHideCompleted();
            }));
            lastAnim.Append(Holoville.HOTween.HOTween.To(curtainTrans, 0.5f, new Holoville.HOTween.TweenParms()
                                        .Prop("localPosition", new Vector3(curtainPos.x, curtainPos.y + 200, 0))
                                        .Ease(Holoville.HOTween.EaseType.EaseInOutQuad)));
            lastAnim.Append(Holoville.HOTween.HOTween.To(costGrid.transform, 0.6f, new Holoville.HOTween.TweenParms()
                                        .Prop("localPosition", new Vector3(costGridPos.x + 700, costGridPos.y, 0))
                                        .Ease(Holoville.HOTween.EaseType.EaseInOutQuad)));
            lastAnim.PlayForward();
        }

        /// <summary>
        /// Starts the grid 700 to the right of its rest position and fills it, then raises the
        /// curtain (0.5 s), slides the grid home (0.6 s) and lowers the curtain (0.5 s), 1.6 s in
        /// all.
        /// </summary>
        void CostShow()
        {
            costGrid.transform.localPosition = costGridPos + new Vector3(700, 0, 0);
            costGrid.Resize(curData.TradeInfo.Cost.GetItems().Count, false);

            if (lastAnim != null)
                lastAnim.Pause();

            lastAnim = new Holoville.HOTween.Sequence();
            lastAnim.Append(Holoville.HOTween.HOTween.To(curtainTrans, 0.5f, new Holoville.HOTween.TweenParms()
                                        .Prop("localPosition", new Vector3(curtainPos.x, curtainPos.y + 200, 0))
                                        .Ease(Holoville.HOTween.EaseType.EaseInOutQuad)));
            lastAnim.Append(Holoville.HOTween.HOTween.To(costGrid.transform, 0.6f, new Holoville.HOTween.TweenParms()
                                        .Prop("localPosition", costGridPos)
                                        .Ease(Holoville.HOTween.EaseType.EaseInOutQuad)));
            lastAnim.Append(Holoville.HOTween.HOTween.To(curtainTrans, 0.5f, new Holoville.HOTween.TweenParms()
                                        .Prop("localPosition", curtainPos)
                                        .Ease(Holoville.HOTween.EaseType.EaseInOutQuad)));
            lastAnim.PlayForward();
        }

        /// <summary>
        /// Sets isDeliver first so the polling loop and order refreshes stop touching the panel.
        /// The reply handler plays a sound, waits for CostHide, ends the panel and then starts
        /// trading with the reply json and notifies the task system.
        /// </summary>
        void SendTrade()
        {
            isDeliver = true;
            costGrid.Resize(curData.TradeInfo.Cost.GetItems().Count, false);

            var cmd = new SocketNetCommand(21065, (json) =>
            {
                AudioManager.Instance.PlaySound("order_finish");

                CostHide(() =>
                {
                    // The callback runs only after the server reply and the 1.1 s hide sequence,
                    // so mBehavior is checked before use.
                    if (mBehavior != null)
                        mBehavior.GetComponent<UIComponent>().End();

                    curData.StartTrading(json);
                    TaskEventManager.Instance.OnTradeCompleted();
                });
            });

            cmd.AddField("buildId", curData.Id);
			// The exp passed on is current exp plus this order's reward exp, so the next order is
			// generated for the level reached after this reward.
			int exp = KnapsackManager.Instance.GetExp() + curData.TradeInfo.Reward.GetItem((int)BaseKnapsackType.Exp).GetNum();
			cmd.AddField("tradeInfo", TradeShipOrderManager.Instance.NewOrderJson(curData,exp));
            SocketDelayManager.Instance.SendDelay(cmd);
        }

        /// <summary>
        /// Polls every 0.1 s until delivery, keeping the countdown and clear-CD price current and
        /// switching views only when the port state changes.
        /// </summary>
        IEnumerator _RefreshTime()
        {
            var lastStatus = TradePortState.None;
            var lastData = curData;

            while (!isDeliver)
            {
                // Paging to another port resets lastStatus to None so the view switch below runs
                // for the new port even if its state matches the old one's.
                if (lastData != curData)
                {
                    lastData = curData;
                    lastStatus = TradePortState.None;
                }

                if (curData.CurrentState == TradePortState.RefreshTradeOrder)
                {
                    // E.g. RefreshTime 1000 and current time 940 give 60; at 1010 it is -10 and
                    // the label shows 0, while the cost lookup still receives -10. The clear-CD
                    // cost widget is only updated when the lookup yields a diamond item.
                    _refreshRemainingTime = curData.ShipInfo.RefreshTime - GameManager.GetInstance().GetCurrentTime();
                    refreshTimeLabel.text = Timer.GetFormatTime((long)Mathf.Max(0, _refreshRemainingTime), false);
                    KnapsackItem cdItem = TimeCostManager.Instance.GetCostByTime(TimeCostType.TradeOrderRefresh,
                                            (int)_refreshRemainingTime).GetItem((int)BaseKnapsackType.Diamond);
                    if (cdItem != null)
                    {
                        clearCdCost.Refresh(cdItem, false);
                    }
                }

                if (lastStatus != curData.CurrentState)
                {
                    lastStatus = curData.CurrentState;
                    // In countdown the timer and clear-CD button show and cost, rewards and
                    // refresh button hide; any other state reverses this and rebuilds the order
                    // view.
                    bool cdActive = lastStatus == TradePortState.RefreshTradeOrder;
                    costGrid.gameObject.SetActive(!cdActive);
                    refreshBtn.SetActive(!cdActive);
                    refreshTimeLabel.gameObject.SetActive(cdActive);
                    clearCdBtn.SetActive(cdActive);
                    rewardGrid.gameObject.SetActive(!cdActive);

                    if (lastStatus != TradePortState.RefreshTradeOrder)
                    {
                        RefreshOrder();
                    }
                }

                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
