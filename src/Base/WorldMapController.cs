/*
 * Drives the world-map HUD: player icon, level ring with reward milestone flags, coin and diamond
 * counts, and explore charges with their cooldown, plus the shop, map, explore and back buttons.
 * The constructor builds the UI, draws the exp ring, requests fake players and subscribes to
 * knapsack changes. Init must be called afterwards to start the explore arrow, the cooldown loop
 * and the delayed hint. Knapsack change events animate the currency labels and, when exp differs,
 * call RefreshExp, which grants milestone rewards crossed since the previous refresh.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Base
{
    public class WorldMapController : LMonoBehaviour
    {
        public static WorldMapController Instance;

        #region UI
        private GameObject frontPanel;
        private GameObject midPanel;
        private PlayerIconController mPlayerIcon;
        private UIIncompleteCircleSlide mExpImg;
        private UILabel mLevel;

        private UILabel mCoin;
        private UILabel mDiamond;

        private GameObject exploreDetailObj;
        private UILabel exploreCount;
        private UILabel exploreCdLabel;

        private ExploreArrow arrow;
        private CloudAnimationController cloud;
        private UIGridEx ExpGrid;
        #endregion

        private int exp_;
        /// <summary>
        /// -1 means no refresh has happened yet. RefreshExp stores the last seen exp here and
        /// compares new values against it.
        /// </summary>
        private int tempExp = -1;
        private EnergyTimes exploreTimes;
        /// <summary>
        /// One rotation per milestone flag, filled by SetExpFlag and read by index in
        /// OnInitializeExpItem.
        /// </summary>
        private List<float> PosList = new List<float>();
        private long lastExploreClickTime;
        private bool isBackClick;

        public WorldMapController(LSharpBehavior behavior) :
            base(behavior)
        {
            Instance = this;
            frontPanel = mBehavior.GetCtrl("FrontPanel");
            midPanel = mBehavior.GetCtrl("MidPanel");

            UIButton exlporeBtn = mBehavior.GetBtn("ExploreBtn");

            exploreDetailObj = mBehavior.GetCtrl("ExploreDetail");
            exploreDetailObj.SetActive(false);
            exploreCount = mBehavior.GetLabel("ExploreCount");
            exploreCdLabel = mBehavior.GetLabel("ExploreCDLabel");
            arrow = mBehavior.GetCtrl("ExploreArrow").GetComponent<ExploreArrow>();
            // 使用GPD里图片数据
            mPlayerIcon = PlayerIconController.Create(mBehavior.GetCtrl("TL_Icon_Panel"), PlayerInfoController.Create);
            mPlayerIcon.Set(PlayerInfo.GetInstance().GetGpId(), PlayerInfo.GetInstance().GetIcon());

            mExpImg = mBehavior.GetCtrl("TL_EXP_Image").GetComponent<UIIncompleteCircleSlide>();

            ExpGrid = mBehavior.GetChildComponent<UIGridEx>("ExpGrid");
            ExpGrid.onInitializeItem = OnInitializeExpItem;

            mLevel = mBehavior.GetLabel("TL_Level_Value");

            mCoin = mBehavior.GetLabel("TR_Coin_Number");
            mDiamond = mBehavior.GetLabel("TR_Diamond_Number");

            mCoin.text = KnapsackManager.Instance.GetCoin().ToString();
            mDiamond.text = KnapsackManager.Instance.GetDiamond().ToString();

            EventDelegate.Add(mBehavior.GetBtn("TR_Coin_Add").onClick, OnCoinAddBtnClick);
            EventDelegate.Add(mBehavior.GetBtn("TR_Diamond_Add").onClick, OnDiamondAddBtnClick);

            EventDelegate.Add(mBehavior.GetBtn("WorldMapSelectBtn").onClick, WorldMapSelectController.Create);
            EventDelegate.Add(mBehavior.GetBtn("SmallMapBtn").onClick, SmallMapController.Create);
            EventDelegate.Add(exlporeBtn.onClick, OnExploreClick);
            UIEventListener.Get(exlporeBtn.gameObject).onPress = OnExplorePress;

            EventDelegate.Add(mBehavior.GetBtn("BackBtn").onClick, OnBackClick);

            // tempExp is still -1 here, so this first refresh only draws the ring and grants no
            // rewards.
            RefreshExp();

            OnGetFakePlayer();

            // Paired with the unsubscription in OnDestroy.
            KnapsackManager.Instance.changeNumEvent += SetNumEvent;

            AudioManager.Instance.PlayMusic("world_map");

            cloud = CloudAnimationController.Create();
        }


        public void Init()
        {
            arrow.InitShip(ShipMoveController.Instance.transform);
            // The explore hint waits one second before it points the arrow at the current explore
            // target.
            StartCoroutine(_DelayInstruction());

            exploreTimes = TimesManager.Instance.GetEnergyTimes(EnergyTimesType.Explore);
            StartCoroutine(_ExploreCD());
            // Lets the UI manager show or hide the front and middle panels together.
            UIManager.GetInstance().setMainPanelAchieve = SetActive;

            cloud.PlayForward();
        }

        /// <summary>
        /// 获取假玩家数据
        /// </summary>
        public void OnGetFakePlayer()
        {
            SocketNetCommand request = new SocketNetCommand((short)NetProtocol.ON_GET_FAKE_PLAYER, OnSuccessGetInfo, null);
            request.AddField("gpId", PlayerInfo.GetInstance().GetGpId());
            request.AddField("count", FakePlayerManager.Instance.fakeplayerCount);
            SocketManager.GetInstance().Send(request);
        }

        void OnSuccessGetInfo(JsonValue json)
        {
            JsonValue jv = json.Get("fakePlayerInfo");
            // Each fake player gets a ship at the initial position that is sent toward a free
            // port, plus a HUD tip keyed by the ship's transform. The loop index is appended to
            // the HUD name to keep names distinct within one response.
            for (int i = 0, len = jv.GetLength(); i < len; i++)
            {
                JsonValue dataInfo = jv.Get(i);
                FakePlayerInfo info = new FakePlayerInfo(dataInfo);
                GameObject fakeship = FakePlayerManager.CreateShip(FakePlayerManager.Instance.GetInitPos(), "FakeShip", info);
                LSharpHelper.GetLSharp<FakePlayer>(fakeship).Move(FakePlayerManager.Instance.GetFreePort());
                GameObject hudObj = WorldMapHudItemController.Instance.Create(fakeship.transform, fakeship.name + i, WorldMapHUDItemType.FakePlayerTip);
                LSharpHelper.GetLSharp<FakePlayerItem>(hudObj).Refresh(info);
            }

        }

        IEnumerator _DelayInstruction()
        {
            yield return new WaitForSeconds(1);
            Instruction();
        }

        void SetActive(bool active)
        {
            frontPanel.SetActive(active);
            midPanel.SetActive(active);
        }

        public override void OnDestroy()
        {
            Instance = null;
            KnapsackManager.Instance.changeNumEvent -= SetNumEvent;
            base.OnDestroy();
        }

        void OnDiamondAddBtnClick()
        {
            ShopPanelController.Create(ShopType.BuyDiamond);
        }

        void OnCoinAddBtnClick()
        {
            ShopPanelController.Create(ShopType.BuyCoin);
        }

        void OnInitializeExpItem(GameObject obj, int index)
        {
            LSharpHelper.GetLSharp<ExpFlagItem>(obj).SetAngle(PosList[index]);
        }

        void SetExpFlag()
        {
            // Cleared first so that old flags never outlive a level change. At max level the grid
            // is resized to zero.
            PosList.Clear();
            int curLevel = PlayerLevelManager.Instance.currentLevel;
            if (curLevel == PlayerLevelManager.Instance.MAX_LEVEL)
            {
                ExpGrid.Resize(PosList.Count);
                return;
            }

            List<PlayerExpConfig> rewardList = PlayerExpRewardManager.Instance.GetCurRewardList(KnapsackManager.Instance.GetExp());
            int nextLevel = curLevel + 1;
            // wholeExp is a float, so the ratio below is not integer division. Example: level exp
            // 100, next level 300 and a milestone at 150 give (150 - 100) / 200 = 0.25, so 360 ×
            // 0.25 = 90, scaled by the ring's maxValue - minValue.
            float wholeExp = PlayerLevelManager.Instance.GetPlayerLvConfigByLevel(nextLevel).Exp - PlayerLevelManager.Instance.GetPlayerLvConfigByLevel(curLevel).Exp;
            foreach (var item in rewardList)
            {
                int temp_ = item.Exp - PlayerLevelManager.Instance.GetPlayerLvConfigByLevel(curLevel).Exp;
                float a = 360 * (temp_ / wholeExp) * (mExpImg.maxValue - mExpImg.minValue);
                PosList.Add(a);
            }
            ExpGrid.Resize(PosList.Count);
        }

        void RefreshExp()
        {
            exp_ = KnapsackManager.Instance.GetExp();
            // Grants the milestone rewards crossed since the last refresh. tempExp >= 0 skips this
            // on the very first refresh.
            if(exp_ > tempExp && tempExp >= 0)
            {
                // Example: tempExp 90, exp_ 130, and milestones at 100 and 150 in the list
                // returned for 90. Only the 100 milestone passes item.Exp <= exp_, so only its
                // items are merged into one RewardInfo and processed once.
                List<PlayerExpConfig> rewardList = PlayerExpRewardManager.Instance.GetCurRewardList(tempExp);
                RewardInfo totalReward = new RewardInfo();
                foreach (var item in rewardList)
                {
                    if (item.Exp <= exp_)
                    {
                        RewardInfo temp = new RewardInfo();
                        temp = item.Reward;
                        for (int i = 0; i < temp.GetItems().Count; i++)
                        {
                            totalReward.AddItem(temp.GetItems()[i]);
                        }
                    }
                }

                RewardManager.Instance.ProcessCurrency(totalReward);
                // The popup is skipped when nothing was earned or a level-up panel is open. The
                // currency has already been processed either way.
                if (totalReward.GetItems().Count != 0 && LevelUpPanelController.Instance == null)
                {
                    ExpRewardController.Create(ExpRewardType.Reward, totalReward);
                }
            }

            // Recorded whether or not rewards were granted, so the next refresh only counts
            // milestones beyond this value.
            tempExp = exp_;

            int curLevel = PlayerLevelManager.Instance.GetCurrentLevel();
            mLevel.text = curLevel.ToString();

            // At or above max level the ring is drawn full. Otherwise it shows progress within the
            // level: with thresholds 100 and 300 and exp 150, Set receives 50 of 200.
            if (curLevel >= PlayerLevelManager.Instance.MAX_LEVEL)
            {
                mExpImg.Set(1, 1);
            }
            else
            {
                int curLevel_Exp = PlayerLevelManager.Instance.GetExpByLevel(curLevel);
                int nextLevel_Exp = PlayerLevelManager.Instance.GetExpByLevel(curLevel + 1);
                mExpImg.Set(exp_ - curLevel_Exp, nextLevel_Exp - curLevel_Exp);
            }
            SetExpFlag();
        }

        void SetNumEvent(int type)
        {
            if (type == 102 || type == 101 || type == 100003 || type == 100005)
            {
                RefreshCurrency();
            }
        }

        void RefreshCurrency()
        {
            // The label text is both the comparison value and the animation's start value, read
            // with int.Parse. When the values are equal, any running animation is cancelled
            // instead.
            if(mCoin.text != KnapsackManager.Instance.GetCoin().ToString())
            {
                mCoin.GetComponent<UIChangeSimulate>().ChangeNumSimulate(int.Parse(mCoin.text), KnapsackManager.Instance.GetCoin());
            }

            else
            {
                mCoin.GetComponent<UIChangeSimulate>().CancelNumSimulate();
            }

            if(mDiamond.text != KnapsackManager.Instance.GetDiamond().ToString())
            {
                mDiamond.GetComponent<UIChangeSimulate>().ChangeNumSimulate(int.Parse(mDiamond.text), KnapsackManager.Instance.GetDiamond());
            }

            else
            {
                mDiamond.GetComponent<UIChangeSimulate>().CancelNumSimulate();
            }

            // RefreshExp runs only when exp has changed, so changes to coins or diamonds alone do
            // not re-evaluate milestones.
            if(exp_ != KnapsackManager.Instance.GetExp())
            {
                RefreshExp();
            }
        }

        IEnumerator _ExploreCD()
        {
            while (exploreTimes != null)
            {
                exploreCount.text = exploreTimes.CurTimes().ToString();
                if (exploreTimes.IsMax())
                {
                    exploreCdLabel.text = LanguageTool.GetText("explore_count_max");
                }
                else
                {
                    long remaingTime = exploreTimes.NextUpdateTime - GameManager.GetInstance().GetCurrentTime();
                    // One full refresh period for each missing charge after the next, plus the
                    // time left on the next. Example: Max 5, current 2, period 600 and next in 100
                    // give 600 × 2 + 100 = 1300.
                    long remaingSumTime = exploreTimes.RefreshCostTime * (exploreTimes.Max - exploreTimes.CurTimes() - 1) + remaingTime;
                    exploreCdLabel.text = string.Format(LanguageTool.GetText("explore_cd_detail"), 
                        Timer.GetFormatTime(remaingTime, true),
                        Timer.GetFormatTime(remaingSumTime, true));
                }

                yield return new WaitForSeconds(0.1f);
            }
        }

        void OnExploreClick()
        {
            // Clicks within 2 time units of the last accepted one are dropped. The timestamp is
            // set before the charge and busy checks, so a click rejected by those checks still
            // restarts the wait.
            if (GameManager.GetInstance().GetCurrentTime() - lastExploreClickTime < 2)
            {
                return;
            }

            lastExploreClickTime = GameManager.GetInstance().GetCurrentTime();

            if (exploreTimes.CurTimes() <= 0)
            {
                return;
            }

            if (WorldMapManager.Instance.Explore != null && !WorldMapManager.Instance.Explore.IsNull)
            {
                //当前探险尚未完成
                WeakTipController.Create(LanguageTool.GetText("explore_is_working"));
                return;
            }

            WorldMapManager.Instance.RequestExplore();
        }

        void OnExplorePress(GameObject obj, bool status)
        {
            exploreDetailObj.SetActive(status);
        }

        void OnBackClick()
        {
            // 防止频繁点击触发掉错误
            if (isBackClick)
            {
                return;
            }

            isBackClick = true;
            WorldMapManager.Instance.ExitOcean();
        }

        public void Instruction()
        {
            // The arrow is only aimed when an explore exists and is not marked null. Otherwise it
            // is left as it was.
            if (WorldMapManager.Instance.Explore != null && !WorldMapManager.Instance.Explore.IsNull)
            {
                arrow.Init();
                arrow.Target = WorldMapManager.Instance.Explore.Entity.transform;
            }

        }

    }

}
