/*
 * Fills one page of the ship-building book with a single ship's data and animates that page during
 * flips. The constructor caches the page's labels, sprites and buttons and writes the fixed
 * captions once. Init(id) stores the ship id, and Refresh then pulls the name, icon, unlock level,
 * config, cost and stats for it. The cost grid draws its cells through OnInitializeCost, which
 * reads the costInfo that Refresh assigns just before resizing the grid. The panel controller
 * drives Normal, TurnLeft and TurnRight on its two pages to flip between ships.
 */
using UnityEngine;
using Holoville.HOTween;
using Basic;

namespace Base
{
    /// <summary>
    /// 交易船方详情页面
    /// </summary>
    public class TradeShipPageController : LMonoBehaviour
    {
        UILabel nameLabel;
        UISprite icon;
        UISprite iconGray;
        UIGridEx costGrid;
        GameObject buildObj;
        GameObject lockObj;
        UILabel lockLabel;
        UILabel descLabel;
        UILabel coinProLabel;
        UILabel expProLabel;
        UILabel transportLabel;
        UILabel refreshTimeLabel;

        /// <summary>
        /// Unit text appended after the transport number; it is read once here rather than on every
        /// Refresh.
        /// </summary>
        string transportValueUnit = string.Empty;

        public TradeShipPageController(LSharpBehavior behavior) : base(behavior)
        {
            nameLabel = mBehavior.GetLabel("NameLabel");
            UIHelper.SetDarkGreenLabel(nameLabel);

            icon = mBehavior.GetSprite("ShipIcon");
            iconGray = mBehavior.GetSprite("ShipIconGray");

            costGrid = mBehavior.GetChildComponent<UIGridEx>("CostGrid");
            // Registers OnInitializeCost as the grid's per-item callback; it indexes costInfo, so
            // Refresh must assign costInfo before resizing the grid.
            costGrid.onInitializeItem = OnInitializeCost;

            buildObj = mBehavior.GetCtrl("BuildBtn");
            lockObj = mBehavior.GetCtrl("LockBtn");

            lockLabel = mBehavior.GetLabel("LockBtn_Label");
            UIHelper.SetGrayBtnLabel(lockLabel);

            descLabel = mBehavior.GetLabel("Desc_Label");
            UIHelper.SetBrownLabel(descLabel);

            coinProLabel = mBehavior.GetLabel("Coin_Pro_Value");
            UIHelper.SetBrownLabel(coinProLabel);

            expProLabel = mBehavior.GetLabel("Exp_Pro_Value");
            UIHelper.SetBrownLabel(expProLabel);

            transportLabel = mBehavior.GetLabel("Transport_Value_Unit");
            UIHelper.SetBrownLabel(transportLabel);

            refreshTimeLabel = mBehavior.GetLabel("Refresh_Time_Value");
            UIHelper.SetBrownLabel(refreshTimeLabel);

            UILabel label = mBehavior.GetLabel("BuildBtn_Label");
            label.text = LanguageTool.GetText(LanguageShipKey.ship_build);
            UIHelper.SetYellowBtnLabel(label);

            label = mBehavior.GetLabel("Coin_Pro_Name");
            label.text = LanguageTool.GetText(LanguageShipKey.ship_coin_pro);
            UIHelper.SetBrownLabel(label);

            label = mBehavior.GetLabel("Exp_Pro_Name");
            label.text = LanguageTool.GetText(LanguageShipKey.ship_exp_pro);
            UIHelper.SetBrownLabel(label);

            label = mBehavior.GetLabel("Transport_Name");
            label.text = LanguageTool.GetText(LanguageShipKey.ship_transport);
            UIHelper.SetBrownLabel(label);

            label = mBehavior.GetLabel("Refresh_Time_Name");
            label.text = LanguageTool.GetText(LanguageShipKey.ship_refresh_time);
            UIHelper.SetBrownLabel(label);
            
            transportValueUnit = LanguageTool.GetText(LanguageShipKey.ship_transport_unit);

            EventDelegate.Add(mBehavior.GetBtn("BuildBtn").onClick, OnBuildClick);

            // Left and right halves of the page; flips rotate each half around Y on its own, so a
            // page folds one half at a time.
            lTrans = mBehavior.GetCtrl("Left").transform;
            rTrans = mBehavior.GetCtrl("Right").transform;
        }

        /// <summary>
        /// Maps the cell index to the matching entry of costInfo.GetItems(), so the grid count set
        /// in Refresh must equal that list's length.
        /// </summary>
        private void OnInitializeCost(GameObject obj, int index)
        {
            KnapsackItemController item = LSharpHelper.GetLSharp<KnapsackItemController>(obj);
            item.SetDetailType(ItemDetailController.ItemDetailType.Warehouse);
            item.RefreshCost2(costInfo.GetItems()[index], true);
        }

        int shipId;

        public void Init(int id)
        {
            shipId = id;

            Refresh();
        }

        CostInfo costInfo;
        private void Refresh()
        {
            nameLabel.text = GlobalFormat.ShipItemName(shipId);

            icon.spriteName = iconGray.spriteName = GlobalFormat.ShipSpriteName(shipId);
            icon.MakePixelPerfect();
            iconGray.MakePixelPerfect();

            int unlockLv = ShipyardManager.Instance.GetShipUnlockLv(shipId);
            // True once the player has reached the unlock level. With player level 10 and unlockLv
            // 8 it is true, so the build button shows and the lock button hides; at level 7 it is
            // the reverse.
            bool islock = (PlayerLevelManager.Instance.currentLevel >= unlockLv);

            TradeShipConfig config = TradeShipManager.Instance.GetConfig(shipId);

            costInfo = config.CreateCost;

            lockLabel.text = string.Format(LanguageTool.GetText(LanguageShipKey.ship_lock_desc), unlockLv);

            descLabel.text = GlobalFormat.ShipDesc(shipId);

            lockObj.SetActive(!islock);
            buildObj.SetActive(islock);

            // Resizing after costInfo is assigned makes the cells read this ship's costs rather
            // than the previous ship's.
            costGrid.Resize(costInfo.GetItems().Count, true);

            coinProLabel.text = GlobalFormat.PercentAddFormat(config.CoinProfit);
            expProLabel.text = GlobalFormat.PercentAddFormat(config.ExpProfit);
            transportLabel.text = config.TransportNum.ToString() + " " + transportValueUnit;
            refreshTimeLabel.text = Timer.GetFormatCostTime(config.RefreshTime);
        }

        private void OnBuildClick()
        {
            TradeShipInfo tradeShipInfo = TradeShipPanelController.Instance.Data.ShipInfo;
            // A current ship with the same id (Count above zero) would be replaced, so the player
            // must confirm first. Other ids, or an empty slot, go straight to the cost check.
            if (tradeShipInfo.Count > 0 && tradeShipInfo.ShipId == shipId)
            {
                ConfirmDlg.CreateConfirm((GameObject confirmBtn) =>
                {
                    // BuildShip is also handed to CostCheck as a callback; the direct call runs
                    // only when CostCheck returns true.
                    if (RewardManager.Instance.CostCheck(costInfo,true, BuildShip))
                    {
                        BuildShip();
                    }
                }, null,
                LanguageTool.GetText("build_ship_cover"));
                return;
            }

            if (RewardManager.Instance.CostCheck(costInfo,true, BuildShip))
            {
                BuildShip();
            }
        }

        private void BuildShip()
        {
            TradeShipPanelController.Instance.BuildShip(shipId);
        }

        #region 翻页
        Transform lTrans;
        Transform rTrans;

        /// <summary>
        /// Lays both halves flat; the panel calls this on the back page before a flip so a fold
        /// left from an earlier flip does not show.
        /// </summary>
        public void Normal()
        {
            lTrans.localEulerAngles = Vector3.zero;
            rTrans.localEulerAngles = Vector3.zero;
        }

        /// <summary>
        /// Flips towards a later ship. The outgoing page (isShow false) folds its right half to 90
        /// degrees, edge on, and then lowers its panel depth. The incoming page (isShow true)
        /// raises its depth, starts its left half at 90 degrees and unfolds it to flat. The panel
        /// chains the two calls so the incoming half starts after the outgoing half finishes.
        /// </summary>
        public void TurnLeft(bool isShow, float duration, SystemDelegate.VoidDelegate onComplete)
        { 
            if (isShow)
            {
                gameObject.GetComponent<UIPanel>().depth++;
                lTrans.localEulerAngles = new Vector3(0, 90, 0);
                HOTween.To(lTrans, duration, new TweenParms().Prop("localEulerAngles", Vector3.zero).OnComplete(delegate()
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                }));
            }
            else
            {
                HOTween.To(rTrans, duration, new TweenParms().Prop("localEulerAngles", new Vector3(0, 90, 0)).OnComplete(delegate()
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                    // Lowering the depth here undoes the increment this page got when it was
                    // shown, so once the flip ends the front page holds the higher depth.
                    gameObject.GetComponent<UIPanel>().depth--;
                }));
            }
        }

        /// <summary>
        /// Mirror of TurnLeft for moving to an earlier ship: the outgoing page folds its left half
        /// away, and the incoming page unfolds its right half from 90 degrees.
        /// </summary>
        public void TurnRight(bool isShow, float duration, SystemDelegate.VoidDelegate onComplete)
        { 
            if (isShow)
            {
                gameObject.GetComponent<UIPanel>().depth++;
                rTrans.localEulerAngles = new Vector3(0, 90, 0);
                HOTween.To(rTrans, duration, new TweenParms().Prop("localEulerAngles", Vector3.zero).OnComplete(delegate()
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                }));
            }
            else
            {
                HOTween.To(lTrans, duration, new TweenParms().Prop("localEulerAngles", new Vector3(0, 90, 0)).OnComplete(delegate()
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                    gameObject.GetComponent<UIPanel>().depth--;
                }));
            }
        }
        #endregion
    }
}
