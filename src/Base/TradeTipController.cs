/*
 * Keeps the floating tip over a trade port in step with the port's state. Init subscribes to the
 * port's state changes and to knapsack count changes, then applies the current state once;
 * OnDestroy removes both subscriptions. Each state shows at most one of the state icon, the build
 * countdown, the order-refresh countdown or the missing-resource icon, and sets the building's top
 * anchor to one of two heights. In standby the tip also checks whether every order cost item is in
 * stock and reports that through ui_hit_event.
 */
using UnityEngine;

namespace Base
{
    public class TradeTipController : LMonoBehaviour
    {
        GameObject stateIcon;
        GameObject createCD;
        UISprite shipIcon;
        UICDController cdCtrl;
        GameObject tradeCD;
        UILabel tradeCostLabel;
        UICDController tradeCDCtrl;
        GameObject resIcon;

        public TradeTipController(LSharpBehavior behavior) : base(behavior)
        {
            stateIcon = mBehavior.GetCtrl("State");
            createCD = mBehavior.GetCtrl("CreateCD");
            shipIcon = mBehavior.GetSprite("CreateCD_ShipIcon");
            cdCtrl = mBehavior.GetCtrl("CreateCD").GetComponent<UICDController>();
            UIHelper.FullStatus(cdCtrl.cdLabel, ColorType.RedOutline);
            tradeCD = mBehavior.GetCtrl("TradeCD");
            tradeCostLabel = mBehavior.GetLabel("TradeCD_Refresh_Cost");
            tradeCDCtrl = mBehavior.GetCtrl("TradeCD").GetComponent<UICDController>();
            UIHelper.FullStatus(tradeCDCtrl.cdLabel, ColorType.RedOutline);
            resIcon = mBehavior.GetCtrl("Res");

            EventDelegate.Add(mBehavior.GetBtn("Anchor").onClick, delegate()
            {
                // Tapping the tip acts as a tap on the building itself.
                data.build.OnTap(null);
            });
        }

        TradePortBuildingData data;

        public void Init(TradePortBuildingData trade)
        {
            data = trade;
            data.OnStateChange += OnStateChange;
            // Passing None as the previous state applies the current state's view right away,
            // before any change event arrives.
            OnStateChange(TradePortState.None, data.CurrentState);

            KnapsackManager.Instance.changeNumEvent += OnItemChange;
        }

        public override void OnDestroy()
        {
            data.OnStateChange -= OnStateChange;

            KnapsackManager.Instance.changeNumEvent -= OnItemChange;
        }

        private void OnItemChange(int type)
        {
            // Knapsack counts matter only in standby, where they decide between the
            // missing-resource icon and the standby icon.
            if (data.CurrentState == TradePortState.Standby)
            {
                SetStandbyIcon();
            }

            SetHitActive();
        }

        private void OnStateChange(TradePortState pre, TradePortState cur)
        {
            stateIcon.SetActive(cur == TradePortState.Locked
                || cur == TradePortState.Free
                || cur == TradePortState.Trash);
            createCD.SetActive(cur == TradePortState.CreateShip);
            tradeCD.SetActive(cur == TradePortState.RefreshTradeOrder);
            resIcon.SetActive(cur == TradePortState.Standby);

            // Reset on every state change; only SetStandbyIcon sets it again, when every cost item
            // is in stock, so leaving standby withdraws the hit.
            hit = false;

            switch (cur)
            {
                case TradePortState.Closed:
                    data.build.TopAnchor.localPosition = buoyTopAnchorPos;
                    break;
                case TradePortState.Locked:
                    SetStateIcon("trade_lock");
                    data.build.TopAnchor.localPosition = buoyTopAnchorPos;
                    break;
                case TradePortState.Free:
                    SetStateIcon("trade_free");
                    data.build.TopAnchor.localPosition = buoyTopAnchorPos;
                    break;
                case TradePortState.Trash:
                    SetStateIcon("trade_trash");
                    data.build.TopAnchor.localPosition = buoyTopAnchorPos;
                    break;
                case TradePortState.CreateShip:
                    RefreshCD();
                    data.build.TopAnchor.localPosition = buoyTopAnchorPos;
                    break;
                case TradePortState.Standby:
                    SetStandbyIcon();
                    data.build.TopAnchor.localPosition = shipTopAnchorPos;
                    break;
                case TradePortState.RefreshTradeOrder:
                    RefreshTradeCD();
                    data.build.TopAnchor.localPosition = shipTopAnchorPos;
                    break;
                // Trading shows none of the four tip objects and leaves the anchor where the
                // previous state put it.
                case TradePortState.Trading:
                    break;
            }

            SetHitActive();
        }

        /// <summary>
        /// hit is the wanted announcement state, lastHit is the last state broadcast, and
        /// lastHitData is the payload sent with it.
        /// </summary>
        bool hit;
        UIHitData lastHitData;
        bool lastHit;

        /// <summary>
        /// Broadcasts only when hit changes. Turning on builds new hit data for the current ship;
        /// turning off rebroadcasts the last data with false, so listeners get the same object they
        /// were given when it was shown.
        /// </summary>
        void SetHitActive()
        {
            if (hit == lastHit)
            {
                return; 
            }

            lastHit = hit;
            if (hit)
            {
                lastHitData = new UIHitData(
                        UIHitType.Ship,
                        data.ShipInfo.ShipId,
                        data.build.gameObject,
                        () => data.build.OnTap(null));
            }

            if (lastHitData != null)
            {
                EventNotificationCenter.GetInstance().Broadcast<UIHitData, bool>("ui_hit_event", lastHitData, hit);
            }
        }

        /// <summary>
        /// Anchor heights: the lower one is used for Closed, Locked, Free, Trash and CreateShip,
        /// the higher one for Standby and RefreshTradeOrder.
        /// </summary>
        Vector3 buoyTopAnchorPos = new Vector3(0, 1.5f, 0);
        Vector3 shipTopAnchorPos = new Vector3(0, 4.5f, 0);

        private void SetStateIcon(string spriteName)
        {
            stateIcon.GetComponent<UISprite>().spriteName = spriteName;
        }

        private void RefreshCD()
        {
            // The scale is saved before MakePixelPerfect and restored after it, so the icon keeps
            // its scale inside the countdown.
            Vector3 scale = shipIcon.transform.localScale;
            shipIcon.spriteName = GlobalFormat.ShipSpriteName(data.ShipInfo.ShipId);
            shipIcon.MakePixelPerfect();
            shipIcon.transform.localScale = scale;

            cdCtrl.StartCD((int)data.ShipInfo.CreateSpendTime, delegate()
            {
                return (int)data.ShipInfo.RemainingTime;
            });
        }

        private void RefreshTradeCD()
        {
            tradeCDCtrl.StartCD(TradeShipManager.Instance.GetConfig(data.ShipInfo.ShipId).RefreshTime, 
                    delegate()
            {
                // Remaining seconds until the ship's refresh time, measured against the game
                // clock.
                return (int)(data.ShipInfo.RefreshTime - GameManager.GetInstance().GetCurrentTime());
            }, RefreshTradeCost);
        }

        private void RefreshTradeCost(int remaining)
        {
            // Takes entry 102 of the time-based refresh cost for the remaining time; when that
            // entry is missing, the label shows 0.
            KnapsackItem costItem = TimeCostManager.Instance.GetCostByTime(TimeCostType.TradeOrderRefresh, remaining).GetItem(102);

            tradeCostLabel.text = (costItem == null) ? 0.ToString() : costItem.GetNum().ToString();
        }

        /// <summary>
        /// Shows the first cost item the knapsack lacks, or the standby icon when all are
        /// available. For example, with costs A and B where only B is short, B's icon appears and
        /// hit stays false.
        /// </summary>
        private void SetStandbyIcon()
        {
            hit = false;
            foreach (KnapsackItem item in data.TradeInfo.Cost.GetItems())
            {
                if (!KnapsackManager.Instance.IsItemEnough(item))
                {
                    resIcon.GetComponent<UISprite>().spriteName = GlobalFormat.KnapsackItemFormat(item.GetItemType());
                    resIcon.SetActive(true);
                    stateIcon.SetActive(false);
                    // This early return skips SetHitActive; OnItemChange and OnStateChange call it
                    // afterwards, so a withdrawn hit is still broadcast.
                    return;
                }
            }

            resIcon.SetActive(false);
            stateIcon.SetActive(true);
            SetStateIcon("trade_standby");
            hit = true;

            SetHitActive();
        }
    }
}
