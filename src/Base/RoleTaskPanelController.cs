/*
 * Shows the task a role is currently working on, with its reward, a countdown bar and a diamond
 * price to finish early. Create returns the controller so the caller invokes Set. Set builds three
 * reward slots and, while time remains, starts a timer task calling OnTick. It also listens to the
 * role's onChange to close the panel once the role leaves the Work state, and OnDestroy removes
 * that listener.
 */
using UnityEngine;
using Basic;

namespace Base
{
	public class RoleTaskPanelController : LMonoBehaviour
	{
		private const string GUI_PATH = "RoleTaskPanel";

		private RoleBuildingData roleData;

		private UILabel titleLabel;
		private UILabel taskLabel;
		private UILabel timeLabel;
		private UILabel costNumLabel;
		private UIProgressBar bar;
		private UIGrid rewardGrid;
		private UISprite headSpr;
		private GameObject knapObj;

		public RoleTaskPanelController(LSharpBehavior behavior) : base(behavior)
		{
			titleLabel = behavior.GetLabel("Info_Title");
			UIHelper.SetRedTitleLabel(titleLabel);
			taskLabel = behavior.GetLabel("Info_TaskName");
			UIHelper.SetBrownLabel(taskLabel);
			timeLabel = behavior.GetLabel("Time");
			// The progress bar sits on the same object as the time label.
			bar = timeLabel.GetComponent<UIProgressBar>();
			rewardGrid = behavior.GetGrid("Info_RewardGrid");
			knapObj = behavior.GetCtrl("Info_KnapItem");
			knapObj.SetActive(false);
			headSpr = mBehavior.GetSprite("Info_Head");
			costNumLabel = behavior.GetLabel("Info_Cost_Num");
			UILabel reward = behavior.GetLabel("Info_Reward");
			reward.text = LanguageTool.GetText(LanguageRoleKeys.role_reward);
			UIHelper.SetBrownLabel(reward);

			EventDelegate.Add(behavior.GetBtn("Info_CostBtn").onClick, OnCostClick);
		}

		public static RoleTaskPanelController Create()
		{
			GameObject go = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
			return LSharpHelper.GetLSharp<RoleTaskPanelController>(go);
		}

		public void Set(RoleBuildingData role)
		{
			roleData = role;
			titleLabel.text = role.build.config.Name;
			headSpr.spriteName = GlobalFormat.RoleHeadFormat(role.ConfigId);
			headSpr.MakePixelPerfect();
			taskLabel.text = GlobalFormat.RoleWorkName(roleData.WorkID);

			GameObject go = null;
			// Same three-slot layout as RoleTaskItem: types 101 and 100003, then the first other
			// reward item or the drop's icon when the drop has a box quality.
			for (int i = 0; i < 3; i++)
			{
				go = NGUITools.AddChild(rewardGrid.gameObject, knapObj);
				go.SetActive(true);
				KnapsackItemController ctrl = LSharpHelper.GetLSharp<KnapsackItemController>(go);
				if (i == 0)
					ctrl.Refresh(roleData.GetRoleWorkInfo(roleData.WorkID).Reward.GetItem(101), false);
				else if (i == 1)
					ctrl.Refresh(roleData.GetRoleWorkInfo(roleData.WorkID).Reward.GetItem(100003), false);
				else
				{
					DropConfig dropConfg = DropManager.Instance.GetConfig(RoleWorkManager.Instance.GetConfig(roleData.WorkID).DropID);
					if (dropConfg.Quality == BoxQuality.None)
					{
						var rewardItem = roleData.GetRoleWorkInfo(roleData.WorkID).Reward.GetItems();
						KnapsackItem item = rewardItem.Find(r => r.GetItemType() != 101 && r.GetItemType() != 100003);
						ctrl.Refresh(item, false);
					}
					else
					{
						ctrl.icon.spriteName = dropConfg.Icon;
						ctrl.numTxt.text = string.Empty;
					}
				}
			}
			rewardGrid.Reposition();

			if (roleData.CountDown > 0)
			{
				// Runs once right away so the labels show values before the timer task first calls
				// OnTick.
				OnTick();
				CreateTimeTask(0, 1, OnTick).Start();
			}

			roleData.onChange += OnChange;
		}

		private bool OnTick()
		{
			// Remaining fraction of the work time; the float casts keep it from truncating, e.g.
			// 30 left of 120 gives 0.25.
			bar.value = (float)roleData.CountDown / (float)roleData.WorkConfig.LimitTime;
			timeLabel.text = Timer.GetFormatCostTime(roleData.CountDown) + string.Empty;
			costNumLabel.text = TimeCostManager.Instance.GetDiamondNumByTime(TimeCostType.RoleTask, roleData.CountDown) + string.Empty;
			// Returns whether time remains; the timer task receives this value.
			return roleData.CountDown > 0;
		}

		private void OnCostClick()
		{
			int diamondNum = TimeCostManager.Instance.GetDiamondNumByTime(TimeCostType.RoleTask, roleData.CountDown);
			// Builds a one-item cost of type 102 priced from the remaining time. The work is then
			// finished either right away, when CostCheck returns true, or through the callback
			// CostCheck was given.
			CostInfo costInfo = RuleInfo<CostInfo>.Create(KnapsackItem.Create(102, diamondNum));
			if (RewardManager.Instance.CostCheck(costInfo, true, () => { ((RoleBuilding)roleData.build.bd).SendDiamondFinsh(roleData.build); }))
				((RoleBuilding)roleData.build.bd).SendDiamondFinsh(roleData.build);
		}

		private void OnChange()
		{
			if (roleData.Current != RoleState.Work)
				mBehavior.GetComponent<UIComponent>().End();
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			roleData.onChange -= OnChange;
		}
	}
}
