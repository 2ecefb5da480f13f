/*
 * Builds and drives the main HUD. The constructor looks up every widget through mBehavior, creates
 * navigation buttons from the NavigationDataManager path list into five grids, seeds the currency
 * and experience displays, and subscribes to knapsack, environment, chat, camera-zoom and level-up
 * events. Knapsack change events go through SetNumEvent into RefreshCurrency, which animates
 * changed counters. When experience has moved, it calls RefreshExp to pay crossed experience
 * rewards, update the level ring and redraw the reward markers through SetExpFlag. SetPanelActive
 * hides and restores the front UI around screenshots and is also handed to UIManager. OnDestroy
 * unsubscribes from the knapsack, chat, environment, camera and level-up events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static SystemDelegate;
using Holoville.HOTween;

namespace Base
{
	public partial class MainUIController : LMonoBehaviour
	{
	    /// <summary>
	    /// Set to the newest instance by the constructor and cleared by OnDestroy or by the
	    /// "Manager_Clear" event.
	    /// </summary>
	    public static MainUIController Instance;
	
		/// <summary>
		/// Keyed by int; each entry's btnGroupId picks the grid in mMainUIPathGrid that gets its
		/// button.
		/// </summary>
		private Dictionary<int, NavigationStepData> mNavPathList;//导航路径数据

		/// <summary>
		/// Rescaled by OnCameraViewSize to follow camera zoom.
		/// </summary>
		public UIPanel midPanel { get; private set; }

	    public UIGrid BottomLeftGrid;//左下导航路径

	    private GameObject mRight;
		
	    private PlayerIconController mPlayerIcon;

		private UIIncompleteCircleSlide mExpImg;

		private UILabel mLevel;

		public GameObject mainTaskTrans;

		private GameObject mFR;

		private GameObject mVipObj;

		private UILabel mCoin;

		private UIButton mCoinAddBtn;

		private UILabel mDiamond;

		private UIButton mDiamondAddBtn;

		private UILabel mChallenge;

		private UIButton mChallengeAddBtn;

		private UILabel mFertilizer;

		private UIButton mFertilizerAddBtn;

		private GameObject mDropRoot;

		private GameObject mHomTips;

		private UIButton mChatBtn;

		private GameObject mChatMessageNotify;

		private UIButton envBtn;
		private UISprite envSpr;
		private UILabel envLabel;
		private Transform envTrans;
		private MainUIEnvTips envTips;

		private UIPanel frontActivePanel;
		private UIPanel frontPanel;
		private GameObject secFrontPanel;
		private bool isHide;

		private GameObject camereBtn;

		/// <summary>
		/// Last scale applied to midPanel; the constructor forces a zoom event so it is set before
		/// first use.
		/// </summary>
		public float ScaleValue
		{
			get{ return scaleValue; }
		}
		private CloudAnimationController cloud;

		private float scaleValue;
		/// <summary>
		/// MaxViewSize minus MinViewSize: the span that OnCameraViewSize multiplies by the zoom
		/// value.
		/// </summary>
		private float maxViewSizeAdd;
		private float minViewSize;

		private UIGridEx ExpGrid;

		private int exp_;
		/// <summary>
		/// Experience seen by the previous RefreshExp; -1 until the first call, meaning no baseline
		/// yet.
		/// </summary>
		private int tempExp = -1;

		public MainUIController (LSharpBehavior behavior) : base (behavior)
		{
		    Instance = this;
			mNavPathList = NavigationDataManager.Instance.GetNavPathList ();
		    BottomLeftGrid = mBehavior.GetGrid(MainUIPath.BLGrid.ToString());
            // Insertion order defines btnGroupId indices: 0 BRGrid, 1 BLGrid, 2 LGrid, 3 TRGrid, 4
            // TLGrid. InitOpbtnList and InitGlobalScreenClip index this list, so reordering moves
            // buttons.
            mMainUIPathGrid.Add(mBehavior.GetGrid(MainUIPath.BRGrid.ToString()));
            mMainUIPathGrid.Add(BottomLeftGrid);
            mMainUIPathGrid.Add(mBehavior.GetGrid(MainUIPath.LGrid.ToString()));
            mMainUIPathGrid.Add(mBehavior.GetGrid(MainUIPath.TRGrid.ToString()));
            mMainUIPathGrid.Add(mBehavior.GetGrid(MainUIPath.TLGrid.ToString()));

            HudItemController.Setup(behavior);
			
			// The tap callback opens the player info panel only while isHide is false.
			mPlayerIcon = PlayerIconController.Create (mBehavior.GetCtrl ("TL_Icon_Panel") ,delegate(){
				if(!isHide){
					PlayerInfoController.Create();
				}
			});
			mPlayerIcon.Set (PlayerInfo.GetInstance ().GetGpId (), PlayerInfo.GetInstance().GetIcon());
			mPlayerIcon.transform.Find("Icon_BG").gameObject.SetActive(false);

			mVipObj = mBehavior.GetCtrl("TL_Vip");
			ExpGrid = mBehavior.GetChildComponent<UIGridEx>("ExpGrid");
			ExpGrid.onInitializeItem = OnInitializeExpItem;
			mExpImg = mBehavior.GetCtrl ("TL_EXP_Image").GetComponent<UIIncompleteCircleSlide> ();
			mLevel = mBehavior.GetLabel("TL_Level_Value");

			mCoin = mBehavior.GetLabel ("TR_Coin_Number");
			mCoinAddBtn = mBehavior.GetBtn ("TR_Coin_Add");
			mDiamond = mBehavior.GetLabel ("TR_Diamond_Number");
			mDiamondAddBtn = mBehavior.GetBtn ("TR_Diamond_Add");
			mChallenge = mBehavior.GetLabel ("TR_Challenge_Number");
			mChallengeAddBtn = mBehavior.GetBtn ("TR_Challenge_Add");
			mFertilizer = mBehavior.GetLabel ("TR_Fertilizer_Number");
			mFertilizerAddBtn = mBehavior.GetBtn ("TR_Fertilizer_Add");
			mHomTips = mBehavior.GetCtrl ("HomTips");
			mDropRoot = mBehavior.GetCtrl ("DragDropRoot");

			mFR = mBehavior.GetCtrl ("FrontRight");

			mRight = mBehavior.GetCtrl("R");

			// Init sets the tool controller's static Instance so tools under FrontPanel can reach
			// it.
			LSharpHelper.GetLSharp<MainUISingleToolController>(mBehavior.GetCtrl("FrontPanel")).Init();

			GameObject go = MainChatController.Create ();
			// The chat widget is parented under the HomTips object, whose visibility OnLevelUp
			// controls.
			UIHelper.ResetTransform (go, mHomTips);

			mChatBtn = mBehavior.GetBtn("R_ChatBtn");
			mChatMessageNotify = mBehavior.GetCtrl("R_MessageNotify");

			EventDelegate.Add (mCoinAddBtn.onClick, OnCoinAddBtnClick);
			EventDelegate.Add (mDiamondAddBtn.onClick, OnDiamondAddBtnClick);
			EventDelegate.Add (mChallengeAddBtn.onClick, OnChallengeAddBtnClick);
			EventDelegate.Add (mFertilizerAddBtn.onClick, OnFertilizerAddBtnClick);
			EventDelegate.Add (mChatBtn.onClick, OnChatBtnClick);

			// Must run after mMainUIPathGrid is filled above, since buttons are placed into it by
			// index.
			InitOpbtnList ();
			// These labels start as plain integers, which RefreshCurrency later reads back with
			// int.Parse as the start of its count animation.
			mCoin.text = KnapsackManager.Instance.GetCoin ().ToString ();
			mDiamond.text = KnapsackManager.Instance.GetDiamond ().ToString ();
			mChallenge.text = KnapsackManager.Instance.GetItemNum(100005).ToString ();
			mFertilizer.text = KnapsackManager.Instance.GetItemNum(100012).ToString ();

			envBtn = mBehavior.GetBtn("TL_Env");
			envSpr = mBehavior.GetSprite("TL_Env");
			envLabel = mBehavior.GetLabel("TL_Env_label");
			envTrans = mBehavior.GetCtrl("TL_Env").transform;
			envTips = LSharpHelper.GetLSharp<MainUIEnvTips>(mBehavior.GetCtrl("TL_Env_Tips"));
			EventDelegate.Add(envBtn.onClick, OnEnvBtnClick);

			// RefreshExp runs while tempExp is still -1, so no experience reward is granted for the
			// starting balance.
			RefreshExp();
			RefreshVip();
			SetExpFlag();
			KnapsackManager.Instance.changeNumEvent += SetNumEvent;
		    EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
			// The flag and broadcast come only after the widgets and the knapsack subscription are
			// set up.
			GlobalConfig.isUIFinish = true;//ui init完成

			EventNotificationCenter.GetInstance().Broadcast("ui_init_over");
			// Lets UIManager hide or show this HUD without holding a reference to the controller.
			UIManager.GetInstance().setMainPanelAchieve = SetPanelActive;
			UIManager.GetInstance().setMainRightPanelAchieve = SetRightPanelActive;

			EnvManager.Instance.onChange += RefreshEnvLabel;
			// Applies the current productivity at once instead of waiting for the first onChange.
			RefreshEnvLabel(EnvManager.Instance.Productivity);

			RefreshChatMessageNotify();
			ChatManager.Instance.MessageNotifyInEvent += RefreshChatMessageNotify;

			frontActivePanel = mBehavior.GetPanel("FrontActivePanel");
			frontPanel = mBehavior.GetPanel("FrontPanel");
			secFrontPanel = mBehavior.GetCtrl("SecFrontPanel");

			midPanel = mBehavior.GetPanel("MidPanel");

			minViewSize = mBehavior.GetFloat("MinViewSize", 0);
			// Example: MinViewSize 0.8 and MaxViewSize 1.2 give maxViewSizeAdd 0.4; minViewSize
			// must be read first.
			maxViewSizeAdd = mBehavior.GetFloat("MaxViewSize", 0) - minViewSize;

			MultiTouch.Instance.OnCameraViewSizeEvent += OnCameraViewSize;
			// Fires the zoom event once so midPanel gets its starting scale now.
			MultiTouch.Instance.ExcuteCameraViewSizeEvent();

			cloud = CloudAnimationController.Create();
			camereBtn = mBehavior.GetCtrl("TL_Camera");
			// Applies the level gating for the home tips and the chat button at startup; the
			// arguments are ignored.
			OnLevelUp(0, 0);
			EventDelegate.Add(camereBtn.GetComponent<UIButton>().onClick, OnCameraClick);

			EventNotificationCenter.GetInstance().AddListener<int, int>("player_level_up", OnLevelUp);
			mainTaskTrans = mBehavior.GetCtrl("MainTaskAnchor");
		}
		
		private void OnEnvBtnClick()
		{
			// Hides the low-productivity tip before opening the environment panel.
			envTips.Hide();
			EnvPanelController.Create();
		}

		public void CloudAnim()
		{
			AudioManager.Instance.PlayMusic("main_city");
			if(cloud != null)
				cloud.PlayForward();
		}
		
		private void OnCameraViewSize(float value)
		{
			// Linear map from zoom value to scale: 0 gives minViewSize and 1 gives MaxViewSize.
			// With 0.8 and 0.4, a value of 0.5 gives 1.0. The epsilon check skips reapplying an
			// unchanged scale.
			float temp = maxViewSizeAdd * value + minViewSize;
			if(Mathf.Abs(scaleValue - temp) > float.Epsilon)
			{
				this.scaleValue = temp;
				midPanel.transform.localScale = new Vector3(scaleValue, scaleValue, scaleValue);
			}
		}

		private void OnInitializeExpItem(GameObject obj, int index)
		{
			// PosList must hold an angle for every index the grid asks for; SetExpFlag keeps this
			// true by resizing the grid to PosList.Count.
			LSharpHelper.GetLSharp<ExpFlagItem>(obj).SetAngle(PosList[index]);
		}

		/// <summary>
		/// Rebuilds PosList with one marker angle per reward from GetCurRewardList and resizes
		/// ExpGrid to match. At max level the list stays empty and the grid is resized to zero.
		/// Example: level thresholds of 100 and 300 give totalExp 200. A reward at 150 exp lies 50
		/// into the level, so angle = 360 × 0.25 × (maxValue − minValue), which is 90 when that
		/// span is 1.
		/// </summary>
		private void SetExpFlag()
		{
			PosList.Clear();
			int curLevel = PlayerLevelManager.Instance.currentLevel; 
			if(curLevel == PlayerLevelManager.Instance.MAX_LEVEL)
			{
				ExpGrid.Resize(PosList.Count, false);
				return;
			}
			List<PlayerExpConfig> listExpReward = PlayerExpRewardManager.Instance.GetCurRewardList(KnapsackManager.Instance.GetExp());
			int curLevelUp = curLevel + 1;
			float totalExp = PlayerLevelManager.Instance.GetPlayerLvConfigByLevel(curLevelUp).Exp - PlayerLevelManager.Instance.GetPlayerLvConfigByLevel(curLevel).Exp;
			foreach(PlayerExpConfig config in listExpReward)
			{
				int currentExp = config.Exp - PlayerLevelManager.Instance.GetPlayerLvConfigByLevel(curLevel).Exp;
				float angle = 360.0f * (currentExp * 1.0f / totalExp) * (mExpImg.maxValue - mExpImg.minValue);
				PosList.Add(angle);
			}
			ExpGrid.Resize(PosList.Count, false);
		}

		private List<UIGrid> mMainUIPathGrid = new List<UIGrid> ();
		private List<float> PosList = new List<float> ();
		/// <summary>
		/// Stores screen-space widths in GlobalConfig.ScreenClip: x is the screen x of LGrid (index
		/// 2), and y is the gap between the right panel and the screen's right edge. Both are then
		/// doubled.
		/// </summary>
		private void InitGlobalScreenClip()
		{
			Camera cam = UICamera.FindCameraForLayer(5).GetComponent<Camera>();
			GlobalConfig.ScreenClip.x = cam.WorldToScreenPoint(mMainUIPathGrid[2].transform.position).x;
			GlobalConfig.ScreenClip.y = Screen.width - cam.WorldToScreenPoint(mRight.transform.position).x;
			GlobalConfig.ScreenClip *= 2;
		}

		private void OnDiamondAddBtnClick()
		{
			ShopPanelController.Create (ShopType.BuyDiamond);
		}

		private void OnChallengeAddBtnClick()
		{
			MedalManager.Instance.OpenMedalPanel();
		}

		private void OnFertilizerAddBtnClick()
		{
			FertilizerInfoController.Create();
		}

		private void OnCoinAddBtnClick()
		{
			ShopPanelController.Create (ShopType.BuyCoin);
		}

		private void Clear()
		{
		    // Runs on the "Manager_Clear" broadcast; the listener removes itself.
		    Instance = null;
		    EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
		}

		/// <summary>
		/// 刷新主界面按钮列表
		/// </summary>
		private void InitOpbtnList()
		{
			int groupId;
			foreach (var item in mNavPathList.Values)
			{
				groupId = item.btnGroupId;
				// Entries whose btnGroupId is 5 or more get no button.
				if(groupId < mMainUIPathGrid.Count)
				{
					// The entry with id 410 is built only in debug mode.
					if(item.id == 410 && !PlatformMetaData.Instance.isDebugMode)
					{
						continue;
					}
					OpButton button = OpButton.Create(item, mMainUIPathGrid[groupId].gameObject);
					// NotifyManager keeps the created button under the entry id.
					NotifyManager.Instance.SaveOpBtn(item.id, button);
				}
			}
			// Every grid is laid out once, after all buttons exist.
			foreach(var item in mMainUIPathGrid)
			{
				item.Reposition();
			}
		}

		/// <summary>
		/// 刷新经验值 
		/// </summary>
		private void RefreshExp()
		{
			exp_ = KnapsackManager.Instance.GetExp ();

			// tempExp >= 0 skips the first call, so rewards are granted only for gains seen after
			// startup; each reward whose Exp threshold lies between the old and new totals is
			// merged into one payout.
			if(exp_ > tempExp && tempExp >= 0)
			{
				List<PlayerExpConfig> listReward = PlayerExpRewardManager.Instance.GetCurRewardList(tempExp);
				RewardInfo finReward = new RewardInfo();
				foreach (PlayerExpConfig playerExpConfig in listReward)
				{
					if(playerExpConfig.Exp <= exp_)
					{
						RewardInfo temp = playerExpConfig.Reward;
						for(int i = 0; i < temp.GetItems().Count; i++)
						{
							finReward.AddItem(temp.GetItems()[i]);
						}
					}
				}
				if(finReward.GetItems().Count > 0)
				{
					RewardManager.Instance.ProcessCurrency(finReward);
					// Currency is processed either way; the reward popup is skipped while a
					// level-up panel is open.
					if(LevelUpPanelController.Instance == null)
					{
						ExpRewardController.Create(ExpRewardType.Reward, finReward);
					}
				}
			}
			// Moving the baseline after the payout keeps the same thresholds from being paid
			// twice.
			tempExp = exp_;
			
			int levelNum = PlayerLevelManager.Instance.GetCurrentLevel ();
		    mLevel.text = levelNum.ToString();
			// At or above max level the ring is drawn full, as 1 of 1.
			if(levelNum >= PlayerLevelManager.Instance.MAX_LEVEL)
			{
				mExpImg.Set(1, 1);
			}
			else
			{
				int startExp = PlayerLevelManager.Instance.GetExpByLevel(levelNum);
				int endExp = PlayerLevelManager.Instance.GetExpByLevel(levelNum + 1);
				// Progress inside the level: with startExp 100, endExp 300 and 150 exp, the ring
				// shows 50 of 200.
				mExpImg.Set(exp_ - startExp, endExp - startExp);
			}
			SetExpFlag();
		}

		private void RefreshVip()
		{
			// The VIP object is kept hidden.
			mVipObj.SetActive(false);
		}

		/// <summary>
		/// 刷新货币数量
		/// </summary>
		private void SetNumEvent(int type)
		{
			// Only these item types refresh the counters; 100005 and 100012 are the items shown in
			// the challenge and fertilizer labels. Any other type is ignored.
			if(type == 102 || type == 101 || type == 100003 || type == 100005 || type == 100012)
			{
				RefreshCurrency();
			}
		}

		/// <summary>
		/// 刷新当前货币
		/// </summary>
		private void RefreshCurrency()
		{
			// Each counter compares its label text with the knapsack amount. A difference starts
			// an animated count from the displayed number to the new one, and equality cancels any
			// count in progress.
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

			if(mChallenge.text != KnapsackManager.Instance.GetItemNum(100005).ToString())
			{
				mChallenge.GetComponent<UIChangeSimulate>().ChangeNumSimulate(int.Parse(mChallenge.text), KnapsackManager.Instance.GetItemNum(100005));
			}
			else
			{
				mChallenge.GetComponent<UIChangeSimulate>().CancelNumSimulate();
			}

			if(mFertilizer.text != KnapsackManager.Instance.GetItemNum(100012).ToString())
			{
				mFertilizer.GetComponent<UIChangeSimulate>().ChangeNumSimulate(int.Parse(mFertilizer.text), KnapsackManager.Instance.GetItemNum(100012));
			}
			else
			{
				mFertilizer.GetComponent<UIChangeSimulate>().CancelNumSimulate();
			}

			//update exp
			if(exp_ != KnapsackManager.Instance.GetExp())
			{
				RefreshExp();
			}
		}

		private void RefreshEnvLabel(float value)
		{
			// A value of 1 means 100%. For example, 0.85 is formatted from 85 and, being under 1,
			// gets the red outline, the "leaf_develop" sprite and shown tips.
			envLabel.text = GlobalFormat.PercentagesFormat(value * 100);
			bool under = value < 1;
			envLabel.effectColor = ColorUtil.ColorFactory(under ? ColorType.Red : ColorType.Blue);
			envSpr.spriteName = under ? "leaf_develop" : "leaf_env";
            
			if(under)
			{
				envTips.Show();
			}else 
			{
				envTips.Close();
			}
		}

		/// <summary>
		/// Adds or removes the UIDragDropRoot component on the drag-drop root; repeating a call
		/// with the same flag changes nothing.
		/// </summary>
		public void ReviseDropRoot(bool isAdd)
		{
			UIDragDropRoot dropRoot = mDropRoot.GetComponent<UIDragDropRoot>();
			if(isAdd && dropRoot == null)
			{
				mDropRoot.AddComponent<UIDragDropRoot>();
			}else if(!isAdd && dropRoot != null)
			{
				GameObject.DestroyImmediate(mDropRoot.GetComponent<UIDragDropRoot>());
			}
		}

		public void FlyEnv(Transform t)
		{
			TweenParms parms = new TweenParms();
			// Setting Transform.parent keeps the world position, so the object starts where it is
			// and the tween to localPosition zero ends on the environment icon.
			t.parent = envTrans;
			parms.Delay(0.5f);
			// The object is destroyed when the tween completes, so callers must not keep using t.
			parms.OnComplete(delegate(){
				GameObject.DestroyImmediate(t.gameObject);
			});
			Fly(t, parms);
		}

		private void Fly(Transform t, TweenParms parms)
		{
			// Adds the ease and the target to the caller's parms, so a delay or completion
			// callback set earlier still applies; the tween lasts 0.8 seconds.
			parms.Ease(EaseType.EaseInQuart)
				.Prop("localPosition", Vector3.zero);
			HOTween.To(t, 0.8f, parms);
		}

		private void OnCameraClick()
		{
			// Nothing happens when there is no CaptureScreen instance.
			if(CaptureScreen.Instance != null)
			{
				// The front HUD is hidden for the shot, and CaptureScreenCallback restores it. The
				// file name is a random GUID in "N" format plus ".jpg".
				SetPanelActive(false);
				CaptureScreen.Instance.Capture(CaptureScreenCallback, Guid.NewGuid().ToString("N") + ".jpg");
			}
		}

		private void CaptureScreenCallback(Texture2D tex, string file)
		{
			SetPanelActive(true);
			FriendSharePanelController.Create(tex, LanguageTool.GetText("facebook_share_home"), file);
		}

		public void SetPanelActive(bool active)
		{
			this.mFR.gameObject.SetActive(active);
			// Front panels fade to 0.01 alpha instead of being deactivated, while FrontRight is
			// deactivated outright.
			this.frontPanel.alpha = active ? 1f : 0.01f;
			this.frontActivePanel.alpha = active ? 1f : 0.01f;
			// Colliders are switched along with visibility, so hidden widgets stop taking touches.
			ToggleCollider(active);
			camereBtn.SetActive(active);

			// Passing true to GetComponentsInChildren also finds animators on inactive objects, so
			// hidden ones are switched back on too.
			Animator[] ats = frontPanel.GetComponentsInChildren<Animator>(true);
			for(int i = 0; i < ats.Length; i++)
			{
				ats[i].gameObject.SetActive(active);
			}

			if (!active) {
				minAr = midPanel.GetComponentsInChildren<Animator> (true);
			}

			if(midPs != null)
			{
				for(int i = 0; i < midPs.Length; i++)
				{
					// Destroyed particle systems are skipped.
					if(midPs[i] == null)
						continue;
					midPs[i].gameObject.SetActive(active);
				}
			}
		}

		public void SetRightPanelActive(bool active)
		{
			// Switches only the FrontRight object; UIManager calls it through
			// setMainRightPanelAchieve.
			this.mFR.gameObject.SetActive(active);
		}

		public override void OnDestroy()
		{
		    Instance = null;
			base.OnDestroy ();
			KnapsackManager.Instance.changeNumEvent -= SetNumEvent;
			if(ChatManager.Instance != null)
				ChatManager.Instance.MessageNotifyInEvent -= RefreshChatMessageNotify;
			if(EnvManager.Instance != null)
				EnvManager.Instance.onChange -= RefreshEnvLabel;
			HudItemController.Instance.Clear();

			if(MultiTouch.Instance != null)
				MultiTouch.Instance.OnCameraViewSizeEvent -= OnCameraViewSize;

			EventNotificationCenter.GetInstance().RemoveListener<int, int>("player_level_up", OnLevelUp);
		}

		public void RefreshChatMessageNotify()
		{
			// The badge is shown exactly when the notify list is not empty.
			if (ChatManager.Instance.IsMessageNotifyListEmpty()) 
			{
				mChatMessageNotify.SetActive (false);
			} else 
			{
				mChatMessageNotify.SetActive (true);
			}
		}

		private void OnChatBtnClick()
		{
			ChatController.Create ();
			// The badge is hidden right away, before the pending list is cleared.
			mChatMessageNotify.SetActive (false);
			// 清除消息提醒列表
			ChatManager.Instance.TryClearMessageNotify ();
		}

		private Animator[] minAr;
		private ParticleSystem[] midPs;

		BoxCollider[] colliderList;
		List<bool> boxColliderStatus = new List<bool>();
		/// <summary>
		/// Passing false snapshots all BoxColliders under this object, inactive ones included, and
		/// disables each one not tagged "AlwaysTouch". Passing true enables every collider in that
		/// snapshot that still exists. Calling with true before any false does nothing, because
		/// colliderList is still null.
		/// </summary>
		public void ToggleCollider(bool status)
		{
			if(!status)
			{
				boxColliderStatus.Clear();
				colliderList = this.gameObject.GetComponentsInChildren<BoxCollider>(true);
				foreach(BoxCollider item in colliderList)
				{
					if(item.tag.Equals("AlwaysTouch"))
					{
						continue;
					}
					boxColliderStatus.Add(item.enabled);
					item.enabled = false;
				}
			}else if(colliderList != null)
			{
				for(int i = 0; i < colliderList.Length; i++)
				{
					if(colliderList[i] == null)
						continue;
					colliderList[i].enabled = status;
				}
			}
		}

		private void OnLevelUp(int pre, int cur)
		{
			// Visibility follows the configured unlock levels "ChatHomLevel" and "ChatBtnLevel".
			mHomTips.gameObject.SetActive(PlayerLevelManager.Instance.currentLevel >= GameConfigValuesManager.Instance.GetIntValue("ChatHomLevel"));
			mChatBtn.gameObject.SetActive(PlayerLevelManager.Instance.currentLevel >= GameConfigValuesManager.Instance.GetIntValue("ChatBtnLevel"));
			// Once both are visible the handler unsubscribes, so later level changes no longer
			// update them.
			if(mHomTips.activeSelf && mChatBtn.gameObject.activeSelf)
			{
				EventNotificationCenter.GetInstance().RemoveListener<int, int>("player_level_up", OnLevelUp);
			}
		}
	}
}
