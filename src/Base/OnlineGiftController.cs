/*
 * Online gift popup. Init takes the current OnlineGiftData from OnlineGiftManager, starts a
 * countdown coroutine that switches between the time label and the claim button, and fills the
 * reward grid with the rewards configured for the pending gift id. The grid builds cells on
 * demand: Resize sets the count and OnInitializeRewardItem fills each cell from sumReward by
 * index. Claiming calls OnlineGiftManager.OnGetReward with curId and disables the button.
 * RefreshReward appends more items to the same list and resizes the grid.
 */
using System;
using System.Collections;
using UnityEngine;
using Basic;

namespace Base
{
	public class OnlineGiftController : LMonoBehaviour
	{
		private const string GUI_PATH = "OnlineGiftPanel";
		public static OnlineGiftController Instance;
		private UILabel TitleLabel;
		private UILabel ButtomTitle;
		private UILabel TimeLabel;
		private GameObject hasRewardBtn;
		private GameObject noRewardBtn;
		private OnlineGiftData curData;
		private UIGridEx rewardGrid;
		private UIGridEx openGrid;
		/// <summary>
		/// Replaced with a new RewardInfo on each Init, so rewards never pile up across Init calls.
		/// </summary>
		private RewardInfo sumReward =new RewardInfo();
		private int curId;
		private Coroutine cor;

		public OnlineGiftController(LSharpBehavior lsb): base(lsb)
		{
			Instance = this;

			mBehavior.GetTextPair ("Title").Replace("online_gift_title");
			UILabel label = mBehavior.GetLabel ("hasRewardLabel");
			label.text = LanguageTool.GetText ("shop_get_reward");
			UIHelper.SetYellowBtnLabel (label);
			label = mBehavior.GetLabel ("noRewardLabel");
			label.text = LanguageTool.GetText ("shop_get_reward");
			UIHelper.SetGrayBtnLabel (label);
			mBehavior.GetTextPair ("Desc").Replace("online_gift_desc");
			TimeLabel = mBehavior.GetLabel("CountTime");
			hasRewardBtn = mBehavior.GetCtrl("hasRewardBtn");
			noRewardBtn = mBehavior.GetCtrl("noRewardBtn");
			UIButton btn = hasRewardBtn.GetComponent<UIButton>();
			EventDelegate.Add(btn.onClick, OnGetRewardClick);

			rewardGrid = mBehavior.GetChildComponent<UIGridEx> ("RewardGrid");
			rewardGrid.onInitializeItem = OnInitializeRewardItem;
			
			// Init runs from the constructor, so Create returns a panel that is already filled and
			// counting down.
			Init();
		}

		public static OnlineGiftController Create()
		{
			GameObject go = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
			OnlineGiftController controller = LSharpHelper.GetLSharp<OnlineGiftController>(go);
			return controller;
		}

		/// <summary>
		/// 初始化适配数据
		/// </summary>
		public void Init()
		{
			curData = OnlineGiftManager.Instance.GetOnlineGiftData();
			// If no gift is left, nextId is -1; the config lookup below then finds nothing and no reward is shown.
			curId = curData.GetRewardId();


			RefreshDst();
			var config = OnlineGiftManager.Instance.GetGiftConfigById(curId);
			sumReward = new RewardInfo();
			if (config != null && config.Reward != null)
			{
				for (int i = 0; i < config.Reward.GetItems().Count; i++)
				{
					sumReward.AddItem(config.Reward.GetItems()[i]);
				}
			}
			rewardGrid.Resize(sumReward.GetItems().Count, false, false);
		}

		IEnumerator _CD()
		{
			SetGetState(false);
			// Remaining time is nextRewardTime minus now, polled every 0.1 s. When it is already
			// zero or negative, the loop is skipped and the claim button shows at once.
			long cd = curData.nextRewardTime - GameManager.GetInstance().GetCurrentTime();
			while (cd > 0)
			{
				TimeLabel.text = Timer.GetFormatTime(cd, false);
				yield return new WaitForSeconds(0.1f);
				cd = curData.nextRewardTime - GameManager.GetInstance().GetCurrentTime();
			}
			SetGetState(true);
		}

		private void RefreshDst()
		{
			// Any previous countdown is stopped first, so only one coroutine writes to the label.
			if (cor != null)
			{
				StopCoroutine(cor);
				cor = null;
			}
			cor = StartCoroutine(_CD());
		}
		public void RefreshReward(RewardInfo rewardList)
		{
			for (int i = 0; i < rewardList.GetItems().Count; i++)
			{
				// Items are added to the panel's own RewardInfo, a copy of the config's rewards.
				sumReward.AddItem(rewardList.GetItems()[i]);
			}
			rewardGrid.Resize(sumReward.GetItems().Count, false, false);
		}
		private void OnInitializeRewardItem(GameObject obj, int index)
		{
			// The format is set before Refresh, so counts display with an "X" prefix.
			LSharpHelper.GetLSharp<KnapsackItemController>(obj).format = "X{0}";
			LSharpHelper.GetLSharp<KnapsackItemController>(obj).Refresh(sumReward.GetItems()[index], false);
		}

		public void OnGetRewardClick()
		{
			OnGetReward(curId);
		}

		/// <summary>
		/// 领取按钮状态
		/// </summary>
		/// <param name="active"></param>
		private void SetGetState(bool active)
		{
			TimeLabel.gameObject.SetActive(!active);
			hasRewardBtn.gameObject.SetActive(active);
			// Besides showing or hiding the button, the UIButton component itself is enabled or
			// disabled.
			hasRewardBtn.GetComponent<UIButton>().enabled = active;
			noRewardBtn.gameObject.SetActive(!active);
		}

		public void OnGetReward(int id)
		{
			OnlineGiftManager.Instance.OnGetReward(id, transform);

			// The button stays disabled until SetGetState enables it again, so repeated clicks do
			// not resend the claim.
			hasRewardBtn.GetComponent<UIButton>().enabled = false;
		}

		/// <summary>
		/// 奖励界面显示
		/// </summary>
		public void OnEnd()
		{
			gameObject.GetComponent<UIComponent>().End();
		}

		public override void OnDestroy()
		{
			Instance = null;
			base.OnDestroy();
		}

	}
}
