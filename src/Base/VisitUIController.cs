/*
 * Drives the HUD shown while visiting another player's scene. The constructor binds labels and
 * buttons from the behaviour and shows the visited player's icon, name, level and experience from
 * FriendManager's BaseVisitInfo, next to the local inventory counts from KnapsackManager. It then
 * builds the navigation buttons and subscribes to inventory, chat, friend and camera-zoom events.
 * Clicks open shops, send friend or flower requests, open chat, or return home behind a cloud
 * transition. Clear runs on "Manager_Clear" or from OnDestroy and drops the static Instance and
 * some subscriptions; OnDestroy removes the rest.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Base
{
    public class VisitUIController: LMonoBehaviour
    {
        public static VisitUIController Instance { get; private set; }
        private PlayerIconController mPlayerIcon;

        private UIIncompleteCircleSlide mExpImg;
        private UILabel mLevel;
        private UILabel nameLabel;
        private UIButton addBtn;
        private UIButton removeBtn;
        private UIButton flowerBtn;//送花

        private GameObject mVipObj;

        private UILabel mCoin;
        private UIButton mCoinAddBtn;
        private UILabel mDiamond;
        private UIButton mDiamondAddBtn;
        private UILabel mChallenge;
        private UIButton mChallengeAddBtn;

        private UIButton mChatBtn;
        private GameObject mChatMessageNotify;

        /// <summary>
        /// Maps a navigation group id to the grid that its buttons are created in.
        /// </summary>
        private Dictionary<int, UIGrid> uiPathGrid = new Dictionary<int, UIGrid>();

        private UIPanel frontPanel;
        private UIPanel midPanel;

        private CloudAnimationController cloud;

        /// <summary>
        /// Current scale of the middle panel, computed as min plus (max minus min) times zoom.
        /// </summary>
        public float ScaleValue { get { return scaleValue; } }
        private float scaleValue;
        private float maxViewSizeAdd;
        private float minViewSize;

        /// <summary>
        /// Colliders snapshotted when the front panel is hidden and switched back on when it is
        /// shown.
        /// </summary>
        private BoxCollider[] colliderList;
        private List<bool> boxColliderStatus = new List<bool>();

        //经验
        private int exp_;

        public VisitUIController(LSharpBehavior behavior)
            : base(behavior)
        {
            Instance = this;
            GlobalConfig.isUIFinish = true;

            HudItemController.Setup(behavior);

            // The keys 2 and 10 are the navigation group ids that InitOpbtnList asks
            // NavigationDataManager for.
            uiPathGrid.Add(2, mBehavior.GetGrid("LGrid"));
            uiPathGrid.Add(10, mBehavior.GetGrid("BLGrid"));

            mPlayerIcon = PlayerIconController.Create(mBehavior.GetCtrl("TL_Icon_Panel"), null);
            mPlayerIcon.Set(FriendManager.Instance.BaseVisitInfo.GpId, FriendManager.Instance.BaseVisitInfo.Icon);
            mPlayerIcon.transform.Find("Icon_BG").gameObject.SetActive(false);
            mExpImg = mBehavior.GetCtrl("TL_EXP_Image").GetComponent<UIIncompleteCircleSlide>();
            mLevel = mBehavior.GetLabel("TL_Level_Value");

            nameLabel = mBehavior.GetLabel("TL_Name");
            nameLabel.text = LanguageTool.GetText("visit_title", FriendManager.Instance.BaseVisitInfo.Name);
            addBtn = mBehavior.GetBtn("TL_AddBtn");
            removeBtn = mBehavior.GetBtn("TL_RemoveBtn");
            flowerBtn = mBehavior.GetBtn("TL_FlowerBtn");

            //资源部分
            mCoin = mBehavior.GetLabel("TR_Coin_Number");
            mCoinAddBtn = mBehavior.GetBtn("TR_Coin_Add");
            mDiamond = mBehavior.GetLabel("TR_Diamond_Number");
            mDiamondAddBtn = mBehavior.GetBtn("TR_Diamond_Add");
            mChallenge = mBehavior.GetLabel("TR_Challenge_Number");
            mChallengeAddBtn = mBehavior.GetBtn("TR_Challenge_Add");

            frontPanel = mBehavior.GetPanel("FrontPanel");

            LSharpHelper.GetLSharp<MainUISingleToolController>(mBehavior.GetCtrl("FrontPanel")).Init();

            GameObject mainChatController = MainChatController.Create();
            UIHelper.ResetTransform(mainChatController, mBehavior.GetCtrl("HomTips"), true);

            mVipObj = mBehavior.GetCtrl("TL_Vip");

            mChatBtn = mBehavior.GetBtn("R_ChatBtn");
            mChatMessageNotify = mBehavior.GetCtrl("R_MessageNotify");

            // Seeded with plain number strings, which RefreshCurrency later reads back with
            // int.Parse.
            mCoin.text = KnapsackManager.Instance.GetCoin().ToString();
            mDiamond.text = KnapsackManager.Instance.GetDiamond().ToString();
            mChallenge.text = KnapsackManager.Instance.GetItemNum(100005).ToString();

            InitOpbtnList();
            RefreshExp();

            RefreshFriendBtn();
            RefreshVip();

			KnapsackManager.Instance.changeNumEvent += SetNumEvent;
            // Broadcast once the HUD content is filled, but before the click handlers are
            // attached.
            EventNotificationCenter.GetInstance().Broadcast("ui_init_over");

            EventDelegate.Add(mCoinAddBtn.onClick, OnCoinAddBtnClick);
            EventDelegate.Add(mDiamondAddBtn.onClick, OnDiamondAddBtnClick);
            EventDelegate.Add(mChallengeAddBtn.onClick, OnChallengeAddBtnClick);

            EventDelegate.Add(addBtn.onClick, OnAddFriend);
            EventDelegate.Add(removeBtn.onClick, OnRemoveFriend);
            EventDelegate.Add(flowerBtn.onClick, OnFlower);

            EventDelegate.Add(mChatBtn.onClick, OnChatBtnClick);

            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);

            RefreshChatMessageNotify();
            ChatManager.Instance.MessageNotifyInEvent += RefreshChatMessageNotify;

            FriendManager.Instance.onChange += RefreshFriendBtn;

            midPanel = mBehavior.GetPanel("MidPanel");
            // Set before the zoom event first fires below, because OnCameraViewSize reads these
            // values and midPanel.
            minViewSize = mBehavior.GetFloat("MinViewSize");
            maxViewSizeAdd = mBehavior.GetFloat("MaxViewSize") - minViewSize;

            MultiTouch.Instance.OnCameraViewSizeEvent += OnCameraViewSize;
            // Fires the zoom handler once so the panel gets its starting scale without waiting for
            // input.
            MultiTouch.Instance.ExcuteCameraViewSizeEvent();

            cloud = CloudAnimationController.Create();
            // Plain assignment, so UIManager's main-panel callback now points only at this HUD.
            UIManager.GetInstance().setMainPanelAchieve = SetPanelActive;
            
        }

        public void CloudAnim()
        {
			cloud.PlayForward ();
			AudioManager.Instance.PlayMusic ("main_city");
        }

        private void RefreshFriendBtn()
        {
            bool isNpc = FriendManager.Instance.IsVisitNpc();
            bool isFriend = FriendManager.Instance.Contains(FriendType.Friend, FriendManager.Instance.BaseVisitInfo.GpId);
            bool isAttent = FriendManager.Instance.Contains(FriendType.Attent, FriendManager.Instance.BaseVisitInfo.GpId);
            bool isFans = FriendManager.Instance.Contains(FriendType.Fans, FriendManager.Instance.BaseVisitInfo.GpId);

            // NPC hides all three buttons; a friend gets flower and remove; a followed non-friend
            // gets only remove; otherwise only add shows.
            flowerBtn.gameObject.SetActive(isFriend && !isNpc);
            addBtn.gameObject.SetActive(!(isFriend || isAttent) && !isNpc);
            removeBtn.gameObject.SetActive((isFriend || isAttent) && !isNpc);
        }

        private void RefreshVip()
        {
            bool isNpc = FriendManager.Instance.IsVisitNpc();

            // The VIP marker is hidden in every case.
            mVipObj.SetActive(false);
        }

        private void InitOpbtnList()
        {
            foreach (int idx in uiPathGrid.Keys)
            {
                foreach (NavigationStepData navData in NavigationDataManager.Instance.GetNavPathListByGroupId(idx).Values)
                {
                    OpButton curOpButton = OpButton.Create(navData, uiPathGrid[idx].gameObject);
                    // The navigation step with id 1000 is given OnGoHome as its click handler.
                    if (navData.id == 1000)
                    {
                        curOpButton.SetClickDelegate(OnGoHome);
                    }
                    NotifyManager.Instance.SaveOpBtn(navData.id, curOpButton);
                }
            }
        }

        public void SetPanelActive(bool active)
        {
            // Alpha 0.01 together with disabled colliders hides the panel from sight and from
            // touches.
            frontPanel.alpha = active ? 1f : 0.01f;
            ToggleCollider(active);

            // Includes inactive children, and the particle objects are switched on or off along
            // with the panel.
            ParticleSystem[] particles = frontPanel.GetComponentsInChildren<ParticleSystem>(true);
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].gameObject.SetActive(active);
            }
        }

        public void ToggleCollider(bool status)
        {
            if (!status)
            {
                // Hiding snapshots every BoxCollider under this object, inactive ones included,
                // and switches each off.
                boxColliderStatus.Clear();
                colliderList = gameObject.GetComponentsInChildren<BoxCollider>(true);
                foreach (BoxCollider box in colliderList)
                {
                    boxColliderStatus.Add(box.enabled);
                    box.enabled = false;
                }
            }
            else if (colliderList != null)
            {
                // Showing enables every collider from the last snapshot that still exists; if the
                // panel was never hidden, colliderList is null and nothing happens.
                for (int i = 0; i < colliderList.Length; i++)
                {
                    if (colliderList[i] != null)
                    {
                        colliderList[i].enabled = status;
                    }
                }
            }

        }
        //点击金币增加按钮
        private void OnCoinAddBtnClick()
        {
            ShopPanelController.Create(ShopType.BuyCoin);
        }

        //点击钻石增加按钮
        private void OnDiamondAddBtnClick()
        {
            ShopPanelController.Create(ShopType.BuyDiamond);
        }

        private void OnChallengeAddBtnClick()
        {
			MedalManager.Instance.OpenMedalPanel();
        }

        private void OnAddFriend()
        {
            FriendManager.Instance.AddFriendRequest(FriendManager.Instance.BaseVisitInfo.GpId, 1);
        }

        private void OnRemoveFriend()
        {
            FriendManager.Instance.DeleteFriendRequest(new FriendInfo(FriendManager.Instance.BaseVisitInfo));
        }

        public void OnGoHome()
        {
            CloudAnimationController.Create().PlayReverse(delegate()
                {
                    // Re-checked when the cloud finishes, so the main scene loads only if the game
                    // is still in visit mode.
                    if (GlobalConfig.isVisitModel)
                    {
                        SceneController.Instance.StopInit();
                        GlobalConfig.Instance.LoadMainScene();
                    }

                });
        }

        void RefreshExp()
        {
            exp_ = FriendManager.Instance.BaseVisitInfo.Exp;
            int level = FriendManager.Instance.BaseVisitInfo.Level;
            mLevel.text = level.ToString();
            // At or above MAX_LEVEL the bar is drawn full.
            if (level >= PlayerLevelManager.Instance.MAX_LEVEL)
            {
                mExpImg.Set(1, 1);
            }
            else
            {
                int lastLevelExp = PlayerLevelManager.Instance.GetExpByLevel(level);
                int nextLevelExp = PlayerLevelManager.Instance.GetExpByLevel(level + 1);

                // Progress within the current level. Example: level 5, GetExpByLevel(5)=100,
                // GetExpByLevel(6)=250 and exp 160 give Set(60, 150), a 40% fill.
                mExpImg.Set(exp_ - lastLevelExp, nextLevelExp - lastLevelExp);
            }
        }

        void SetNumEvent(int type)
        {
            // Only these item types trigger a refresh; other inventory changes are ignored.
            if (type == 102 || type == 101 || type == 100003 || type == 100005)
            {
                RefreshCurrency();
            }
        }

        void RefreshCurrency()
        {
            // If the shown text differs, the label counts from its displayed number to the new
            // value; if it matches, any running count is cancelled. The same pattern repeats for
            // diamond and challenge below.
            if (mCoin.text != KnapsackManager.Instance.GetCoin().ToString())
            {
                UIChangeSimulate uiChange = mCoin.GetComponent<UIChangeSimulate>();
                uiChange.ChangeNumSimulate(int.Parse(mCoin.text), KnapsackManager.Instance.GetCoin());

            }
            else
            {
                mCoin.GetComponent<UIChangeSimulate>().CancelNumSimulate();
            }

            if (mDiamond.text != KnapsackManager.Instance.GetDiamond().ToString())
            {
                UIChangeSimulate uiChange = mDiamond.GetComponent<UIChangeSimulate>();
                uiChange.ChangeNumSimulate(int.Parse(mDiamond.text), KnapsackManager.Instance.GetDiamond());

            }
            else
            {
                mDiamond.GetComponent<UIChangeSimulate>().CancelNumSimulate();
            }

            if (mChallenge.text != KnapsackManager.Instance.GetItemNum(100005).ToString())
            {
                UIChangeSimulate uiChange = mChallenge.GetComponent<UIChangeSimulate>();
                uiChange.ChangeNumSimulate(int.Parse(mChallenge.text), KnapsackManager.Instance.GetItemNum(100005));

            }
            else
            {
                mChallenge.GetComponent<UIChangeSimulate>().CancelNumSimulate();
            }

            // exp_ holds the experience RefreshExp last read from the visited player's info.
            if (exp_ != KnapsackManager.Instance.GetExp())
            {
                RefreshExp();
            }
        }

        public void RefreshChatMessageNotify()
        {
            if (ChatManager.Instance.IsMessageNotifyListEmpty())
            {
                mChatMessageNotify.SetActive(false);
            }
            else
            {
                mChatMessageNotify.SetActive(true);
            }
        }

        private void OnCameraViewSize(float value)
        {
            // Example: MinViewSize 0.8, MaxViewSize 1.2 and value 0.5 give 0.4 × 0.5 + 0.8 = 1.0.
            float tempScaleValue = maxViewSizeAdd * value + minViewSize;

            // The transform is written only when the scale actually changes.
            if (Mathf.Abs(scaleValue - tempScaleValue) > float.Epsilon)
            {
                scaleValue = tempScaleValue;
                midPanel.transform.localScale = new Vector3(scaleValue, scaleValue, scaleValue);
            }
        }

        private void OnFlower()
        {
            // Checked in order: an already-given tip, then a send if at least one item 100006 is
            // held, else a not-enough tip.
            if (FriendManager.Instance.ContainsGive(FriendManager.Instance.BaseVisitInfo.GpId))
            {
                WeakTipController.Create(LanguageTool.GetText(LanguageFriendKeys.friend_flower_already_give));
            }
            else if (KnapsackManager.Instance.GetItemNum(100006) > 0)
            {
                FriendManager.Instance.SendGiveFlower(FriendManager.Instance.BaseVisitInfo.GpId, FlowerSuccess);
            }
            else
            {
                WeakTipController.Create(LanguageTool.GetText(LanguageFriendKeys.friend_flower_not_enough));
            }
        }

        private void FlowerSuccess(JsonValue json)
        {
            WeakTipController.Create(LanguageTool.GetText(LanguageFriendKeys.friend_flower_success));
            // The server reply is wrapped as a reward rule and animated from this HUD's transform.
            TweenPanelController.Instance.Init(RuleInfo<RewardInfo>.Create(json), transform, null);
        }

        private void OnChatBtnClick()
        {
            ChatController.Create();
            ChatManager.Instance.TryClearMessageNotify();
        }

        private void Clear()
        {
            // Nulling Instance makes a later OnDestroy skip calling Clear a second time.
            Instance = null;
            
			KnapsackManager.Instance.changeNumEvent -= SetNumEvent;

            HudItemController.Instance.Clear();

            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // A non-null Instance means Clear has not run yet; the friend-change handler is
            // removed only on this path.
            if (Instance != null)
            {
                Clear();
                FriendManager.Instance.onChange -= RefreshFriendBtn;
            }

            // These managers may already be gone during teardown, so each is null-checked before
            // unsubscribing.
            if (MultiTouch.Instance != null)
            {
                MultiTouch.Instance.OnCameraViewSizeEvent -= OnCameraViewSize;
            }

            if (ChatManager.Instance != null)
            {
                ChatManager.Instance.MessageNotifyInEvent -= RefreshChatMessageNotify;
            }
        }
    }
}
