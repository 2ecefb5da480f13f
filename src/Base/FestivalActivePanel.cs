/*
 * Festival tab of the activity window. Each Open reloads the festival for the id, fills the
 * exchange resource count, the reward building's text and one FestivalItem per cost item, starts a
 * countdown and picks the view through SetPanelActive. Claiming the building sends a command; on
 * success the items refresh and a two-step tween slides the right panel and widens its background
 * before SetPanelActive swaps to the final view. A knapsack change event keeps the count and the
 * claim button current until OnDestroy unhooks it.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Extensions;

namespace Base
{
    public class FestivalActivePanel : ActivePanel
    {
        private UIGrid grid;                            //knapsack grid
        private GameObject festivalItem;                //knapsack item
        private UISprite resSpr;                        //knapsack item icon
        private UILabel resNum;                         //knapsack item num
        private UILabel tipsLabel;                      //commodity description
        private UISprite buildSpr;                      //build icon
        private UILabel buildLabel;                     //build description
        private UIButton normalBtn;                     //normal btn
        private GameObject grayBtn;                     //gray btn
        private UIButton exchangeBtn;
        /// <summary>
        /// 0 means the festival has no reward building; Open, SetPanelActive and GetKnapSucess
        /// reset it, and OnGetClick and OnKnapChange read the last value.
        /// </summary>
        private int buildConfigId = 0;                  //commodity id
        private UILabel dayLabel;
        private UILabel hourLabel;
        private UILabel minuteLabel;
        private UILabel secondLabel;
        private GameObject infoRightPanel;
        private GameObject infoLeftPanel;
        private GameObject finalPanel;
        private UILabel finalbuildLabel;
        private UILabel finalLabel;
        private UISprite exchangeResSpr;
        private UISprite infoRightBg;
        private UILabel exchangeLabel;
        private UILabel getLabel; 

        private Tweener tweener = null;
        /// <summary>
        /// Stays 0 until an Open with enabled data; OnKnapChange only updates the count for a
        /// positive id.
        /// </summary>
        private int exchangeResId = 0;
        /// <summary>
        /// Item type to grid entry, cleared and refilled on each Open; Add throws if a cost lists
        /// the same type twice.
        /// </summary>
        private Dictionary<int, FestivalItem> fesItemDic = new Dictionary<int, FestivalItem>();
        private FestivalData data;

        public FestivalActivePanel(LSharpBehavior behavior)
            : base(behavior)
        {
        }

        public override string Icon
        {
            get
            {
                // Sprite name the controller puts on this tab's button.
                return "knapsack_item_7000";
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Init()
        {
            // Runs once, from the first ActivePanel.Open that is not delayed, so the lookups below
            // exist before the rest of Open uses them.
            base.Init();

            resSpr = mBehavior.GetSprite("Info_Panel_5_Res");
            resNum = mBehavior.GetLabel("Info_Panel_5_ResNum");
            exchangeResSpr = mBehavior.GetSprite("Info_Panel_5_Exchange_Spr");
            tipsLabel = mBehavior.GetLabel("Info_Panel_5_Tips");

            exchangeLabel = mBehavior.GetLabel("Info_Panel_5_Exchange_Label");
            exchangeLabel.text = LanguageTool.GetText("festival_exchange");
            UIHelper.SetYellowBtnLabel(exchangeLabel);

            getLabel = mBehavior.GetLabel("Info_Panel_5_GetLabel");
            getLabel.text = LanguageTool.GetText("shop_get_reward");
            UIHelper.SetYellowBtnLabel(getLabel);

            var labelGray = mBehavior.GetLabel("Info_Panel_5_GrayLabel");
            labelGray.text = LanguageTool.GetText("shop_reward_got");

            grid = mBehavior.GetGrid("Info_Panel_5_Grid");
            festivalItem = mBehavior.GetCtrl("FestivalItem");
            buildSpr = mBehavior.GetSprite("Info_Panel_5_Build");
            buildLabel = mBehavior.GetLabel("Info_Panel_5_Build_Desc");
            normalBtn = mBehavior.GetBtn("Info_Panel_5_GetBtn");
            grayBtn = mBehavior.GetCtrl("Info_Panel_5_GrayBtn");

            dayLabel = mBehavior.GetLabel("Info_Panel_5_D");
            hourLabel = mBehavior.GetLabel("Info_Panel_5_H");
            minuteLabel = mBehavior.GetLabel("Info_Panel_5_M");
            secondLabel = mBehavior.GetLabel("Info_Panel_5_S");
            exchangeBtn = mBehavior.GetBtn("Info_Panel_5_ExchangeBtn");
            EventDelegate.Add(exchangeBtn.onClick, OnExchangeClick);
            // Same button as normalBtn, looked up again by name.
            EventDelegate.Add(mBehavior.GetBtn("Info_Panel_5_GetBtn").onClick, OnGetClick);

            infoRightPanel = mBehavior.GetCtrl("Info_Panel_right");
            infoLeftPanel = mBehavior.GetCtrl("Info_Panel_left");
            finalPanel = mBehavior.GetCtrl("Info_Panel_final");
            finalbuildLabel = mBehavior.GetLabel("Info_final_Panel_5_Build_Desc");
            finalLabel = mBehavior.GetLabel("Info_final_Panel_5_Build_Desc2");
            infoRightBg = mBehavior.GetSprite("Info_Panel_5_Bg_R");

            // Paired with the removal in OnDestroy.
            KnapsackManager.Instance.changeNumEvent += OnKnapChange;
        }

        /// <summary>
        /// 每次打开窗口时候被调用
        /// </summary>
        public override bool Open(int panelId)
        {
            // False when Close has run without UnClose; then nothing is refreshed.
            bool result = base.Open(panelId);
            if(result)
            {
                // panelId is the festival ID used as the controller's key, and base.Open has also
                // copied it to activeId.
                data = FestivalManager.Instance.GetData(panelId);
                NGUITools.DestroyChildren(grid.transform);
                //初始化左侧
                SetPanelActive();
                if (data != null && data.Enable)
                {
                    //抬头回调
                    exchangeResId = data.Config.GetFirstExchangeRes();
                    // Both the header and the exchange button show the first exchange resource's
                    // icon.
                    resSpr.spriteName = exchangeResSpr.spriteName = GlobalFormat.KnapsackItemFormat(exchangeResId);
                    resNum.text = KnapsackManager.Instance.GetItemNum(exchangeResId) + string.Empty;
                    tipsLabel.text = LanguageTool.GetText(string.Format("festival_tips_{0}", panelId));
                    //建筑
                    buildConfigId = data.Config.GetFirstBuildId();
                    if (buildConfigId != 0)
                    {
                        var buildConfig = BuildingManager.Instance.GetBuildingConfigByID(buildConfigId);
                        var knapsack = buildConfig.FestivalRewardInfo.GetItems()[0];
                        string knapName = GlobalFormat.KnapsackItemName(knapsack.GetItemType());
                        // ProduceTime is in seconds and shown as truncated hours: 7200 gives 2,
                        // 5400 gives 1.
                        buildLabel.text = string.Format(LanguageTool.GetText(string.Format("building_desc_{0}", buildConfigId)), (int)(buildConfig.ProduceTime / 3600f), knapsack.GetNum(), knapName);
                        buildSpr.spriteName = buildConfigId.ToString();
                        buildSpr.MakePixelPerfect();
                        var costinfo = buildConfig.GetCostInfoByNum(1);

                        GameObject obj = null;
                        NGUITools.DestroyChildren(grid.transform);
                        FestivalItem item = null;
                        fesItemDic.Clear();
                        // Claim is enabled when CostCheck accepts the cost of one building.
                        normalBtn.isEnabled = RewardManager.Instance.CostCheck(costinfo);
                        //need show lable as gray or yellow btn
                        if (normalBtn.isEnabled)
                        {
                            UIHelper.SetYellowBtnLabel(getLabel);
                        }
                        else
                        {
                            UIHelper.SetGrayBtnLabel(getLabel);
                        }
                        
                        // True once the reward was taken: SetBtn then leaves only the gray button,
                        // and each item gets false for its button.
                        bool buildGrid = FestivalManager.Instance.HasActiveReward(activeId);                        
                        SetBtn(buildGrid);
                        foreach (var knapinfo in costinfo.GetItems())
                        {
                            obj = NGUITools.AddChild(grid.gameObject, festivalItem);
                            obj.SetActive(true);
                            item = obj.GetLSharp<FestivalItem>();
                            // True when the player holds fewer than needed, e.g. 3 of 5; then the
                            // item's button is on unless the reward was taken.
                            var state = KnapsackManager.Instance.GetItemNum(knapinfo.GetItemType())<knapinfo.GetNum();
                            item.Refresh(knapinfo, !buildGrid&&state, GetKnapCommand );
                            fesItemDic.Add(knapinfo.GetItemType(), item);
                        }
                        grid.Reposition();
                        //倒计时
                        CreateTimeTask(0, 1f, OnTick).Start();
                        OnTick();
                    }
                }
            }
            
            return result;
        }

        /// <summary>
        /// Three views: when FestivalManager.IsActive is false the final panel shows the unlock
        /// level, an unclaimed reward shows the left and right panels, and a claimed one shows the
        /// final panel with the building name. Also the completion step of the tween chain.
        /// </summary>
        private void SetPanelActive()
        {
            if (data == null || !data.Enable)
            {
                return;
            } 
            buildConfigId = data.Config.GetFirstBuildId();
            if (buildConfigId == 0)
            {
                return;
            }
            var buildConfig = BuildingManager.Instance.GetBuildingConfigByID(buildConfigId);
            var knapsack = buildConfig.FestivalRewardInfo.GetItems()[0];
            string knapName = GlobalFormat.KnapsackItemName(knapsack.GetItemType());
            finalbuildLabel.text = string.Format(LanguageTool.GetText(string.Format("building_desc_{0}", buildConfigId)), (int)(buildConfig.ProduceTime / 3600f), knapsack.GetNum(), knapName);
            // IsActive takes no id, so this check is not tied to activeId.
            if (!FestivalManager.Instance.IsActive())
            {
                //滚动Panel
                infoLeftPanel.SetActive(false);
                infoRightPanel.SetActive(false);
                finalPanel.SetActive(true);
                finalLabel.text = string.Format(LanguageTool.GetText("production_unlock_level_tips"), FestivalManager.Instance.GetUnlockLevel());
            }
            else if (!FestivalManager.Instance.HasActiveReward(activeId))
            {
                infoLeftPanel.SetActive(true);
                infoRightPanel.SetActive(true);
                finalPanel.SetActive(false);
            }
            else
            {
                infoLeftPanel.SetActive(false);
                infoRightPanel.SetActive(false);
                finalPanel.SetActive(true);
                finalLabel.text = string.Format(LanguageTool.GetText("get_decoration_reward"), buildConfig.Name);
            }
        }

        //滚动动画
        private void OnMove()
        {
            infoLeftPanel.SetActive(false);
            grayBtn.SetActive(false);
            TweenParms parms = new TweenParms();
            // Moves the right panel to x = -208 in one second, then OnScaleBg widens its
            // background to 775, whose completion calls SetPanelActive.
            parms.Prop("localPosition", new Vector3(-208, 0,0)).OnComplete(OnScaleBg);
            parms.Ease(EaseType.EaseOutExpo);
            HOTween.To(infoRightPanel.transform, 1f, parms);
        }

        private void OnScaleBg()
        {
            TweenParms parms = new TweenParms().OnComplete(SetPanelActive);
            parms.Prop("width", 775);
            parms.Ease(EaseType.EaseOutElastic);
            HOTween.To(infoRightBg, 1, parms);
        }

        /// <summary>
        /// 倒计时
        /// </summary>
        private bool OnTick()
        {
            var data = FestivalManager.Instance.GetData(activeId);

            // Remaining seconds, clamped at 0; e.g. 93784 shows 01 days 02:03:04, since 93784 =
            // 86400 + 7200 + 180 + 4.
            long value = data.EndTime - GameManager.GetInstance().GetCurrentTime();
            value = value < 0 ? 0 : value;
            var dt = System.TimeSpan.FromSeconds(value);
            BJDebug.LogCG(this, dt.ToString());
            // D2 pads to two digits; 100 days or more print three.
            dayLabel.text = string.Format("{0:D2}", dt.Days);
            hourLabel.text = string.Format("{0:D2}", dt.Hours);
            minuteLabel.text = string.Format("{0:D2}", dt.Minutes);
            secondLabel.text = string.Format("{0:D2}", dt.Seconds);
            return value > 0;
        }

        /// <summary>
        /// 道具Item
        /// </summary>
        /// <param name="knapId"></param>
        private void GetKnapCommand(int knapId)
        {
            // Called by a FestivalItem with its item type; does nothing when no resource config
            // exists.
            var resConfig = ResourcesManager.Instance.GetResourcesConfigById(knapId);
            if (resConfig != null)
            {
                // When CostCheck returns true the command is sent here; the lambda hands CostCheck
                // the same send for its own path.
                if (RewardManager.Instance.CostCheck(resConfig.Cost, true, ()=>SendGetKnapCommand(knapId)))
                {
                    SendGetKnapCommand(knapId);
                }
            }
            
        }

        private void SetBtn(bool state)
        {
            // true (reward taken) shows only the gray button; false shows claim and exchange.
            normalBtn.gameObject.SetActive(!state);
            exchangeBtn.gameObject.SetActive(!state);
            grayBtn.SetActive(state);
        }

        private void SendGetKnapCommand(int knapId)
        {
            // Sends for this panel's festival; GetKnapSucess gets the festival id and item type
            // back.
            FestivalManager.Instance.GetKnapCommand(activeId, knapId, GetKnapSucess); 
        }

        private void GetKnapSucess(int eventId, int knapId)
        {
            // Replies for items no longer in the grid, e.g. after another Open, are dropped.
            if (fesItemDic.ContainsKey(knapId))
            {
                var data = FestivalManager.Instance.GetData(eventId); 
                buildConfigId = data.Config.GetFirstBuildId();
                if (buildConfigId != 0)
                {
                    var buildConfig = BuildingManager.Instance.GetBuildingConfigByID(buildConfigId);
                    CostInfo costinfo = buildConfig.GetCostInfoByNum(1);
                    KnapsackItem knapinfo = costinfo.GetItem(knapId);
                    if (knapinfo != null)
                    {
                        // Item button stays on while the player still has fewer than the cost
                        // needs.
                        fesItemDic[knapId].RefershBtn(KnapsackManager.Instance.GetItemNum(knapId) < knapinfo.GetNum());
                    }
                }
            }
        }

        private void OnExchangeClick()
        {
            FestivalExchangePanelController.Create(FestivalManager.Instance.GetData(activeId));
        }

        /// <summary>
        /// 领取建筑物
        /// </summary>
        private void OnGetClick()
        {
            // Uses buildConfigId from the last Open and checks the cost again before sending the
            // claim.
            var buildConfig = BuildingManager.Instance.GetBuildingConfigByID(buildConfigId);
            CostInfo costinfo = buildConfig.GetCostInfoByNum(1);
            if (RewardManager.Instance.CostCheck(costinfo))
            {
                FestivalManager.Instance.GetBuildCommand(activeId, GetBuildSucess);
            }
            
        }

        private void GetBuildSucess()
        {
            // State is read back from the manager, and item buttons follow the same rule as in
            // Open.
            var state = FestivalManager.Instance.HasActiveReward(activeId);
            SetBtn(state);
            // Runs the slide and widen tween, ending in SetPanelActive.
            OnMove();
            foreach (var item in fesItemDic.Values)
            {
                var newState = KnapsackManager.Instance.GetItemNum(item.GetKnapType()) < item.GetKnapNum();
                item.RefershBtn(!state&&newState);
            }
        }

        private void OnKnapChange(int type)
        {
            // Only the exchange resource's count label depends on this type.
            if (exchangeResId == type && exchangeResId > 0)
            {
                resNum.text = KnapsackManager.Instance.GetItemNum(exchangeResId) + string.Empty;
            }

            // The claim button is re-checked for any item type, since any cost item may have
            // changed.
            var buildConfig = BuildingManager.Instance.GetBuildingConfigByID(buildConfigId);
            CostInfo costinfo = buildConfig.GetCostInfoByNum(1);
            normalBtn.isEnabled = RewardManager.Instance.CostCheck(costinfo);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Removing the handler keeps the manager from calling into a destroyed panel.
            KnapsackManager.Instance.changeNumEvent -= OnKnapChange;
        }
    }
}
