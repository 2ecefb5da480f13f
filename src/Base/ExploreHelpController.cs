/*
 * Shows a help-request panel for an explore event, with its talk text, the items it costs and the
 * items it rewards. Create loads the panel and calls Init, which fills the talk text and sizes
 * both grids. Each grid then calls back once per cell with an index into the cost or reward list.
 * The help button checks the cost, and once it is paid, sends the explore event to the world map.
 * The callback for that event credits the rewards and closes the panel, and teardown reports the
 * help as finished and ends any explore still open.
 */
using System;
using UnityEngine;
using Basic;

namespace Base
	{
    public class ExploreHelpController : LMonoBehaviour
    {
		#region definition

		private const string GUI_PATH = "ExploreHelpPanel";

		private NpcTalkController talkCtrl;
		
		private UIGridEx demandGrid;
		private UIGridEx rewardGrid;

		private ExploreHelp help;

		#endregion
		public ExploreHelpController(LSharpBehavior behavior) : base(behavior)
		{
			talkCtrl = LSharpHelper.GetLSharp<NpcTalkController>(mBehavior.GetCtrl("TalkCtrl"));
			talkCtrl.Init(this);
			UIHelper.SetBrownLabel(talkCtrl.talkLabel);

			demandGrid = mBehavior.GetChildComponent<UIGridEx>("Demand_Grid");
			demandGrid.onInitializeItem = OnInitializeDemandItem;
			rewardGrid = mBehavior.GetChildComponent<UIGridEx>("Reward_Grid");
			rewardGrid.onInitializeItem = OnInitializeRewardItem;

			EventDelegate.Add(mBehavior.GetBtn("HelpBtn").onClick, OnHelpBtnClick);
			EventDelegate.Add(mBehavior.GetBtn("CloseBtnBG").onClick, OnCloseClick);

			UILabel rewardLabel = mBehavior.GetLabel("Reward_Label");
			rewardLabel.text = LanguageTool.GetText(LanguageExploreKeys.explore_reward);
			UIHelper.SetBrownLabel(rewardLabel);

			UILabel helpLabel = mBehavior.GetLabel("HelpBtn_Label");
			helpLabel.text = LanguageTool.GetText(LanguageExploreKeys.explore_help);
			UIHelper.SetYellowBtnLabel(helpLabel);
		}

		public static void Create(ExploreHelp help)
		{
			GameObject obj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
			LSharpHelper.GetLSharp<ExploreHelpController>(obj).Init(help);
		}

		public override void OnDestroy()
		{
			// help is set only by Init, so Create must have run before the panel is torn down.
			base.OnDestroy();

			help.OnHelpFinish();
			if (!WorldMapManager.Instance.Explore.IsNull)
			{
				WorldMapManager.Instance.ExploreEvent(null, false);
			}
		}
		
		public void Init(ExploreHelp eHelp)
		{
			help = eHelp;

			talkCtrl.SetContents(WorldMapManager.Instance.GetHelpConfig(help.HelpInfo.ID).languageWordList);

			// The cell counts equal the lengths of the cost and reward item lists, so the index
			// passed to each initialize callback falls inside its list.
			demandGrid.Resize(help.HelpInfo.Cost.GetItems().Count, false, false);
			rewardGrid.Resize(help.HelpInfo.Reward.GetItems().Count, false, false);
		}

		private void OnInitializeDemandItem(GameObject obj, int index)
		{
			LSharpHelper.GetLSharp<KnapsackItemController>(obj).RefreshCost2(help.HelpInfo.Cost.GetItems()[index], false);
		}

		private void OnInitializeRewardItem(GameObject obj, int index)
		{
			KnapsackItemController ctrl = LSharpHelper.GetLSharp<KnapsackItemController>(obj);
			ctrl.format = "X{0}";
			ctrl.Refresh(help.HelpInfo.Reward.GetItems()[index], false);
			UIHelper.SetBrownLabel(ctrl.numTxt);
		}

		private void OnHelpBtnClick()
		{
			// CostCheck also receives Help as a callback. When it returns true the cost is already
			// covered and Help runs at once.
			if (RewardManager.Instance.CostCheck(help.HelpInfo.Cost, true, Help))
			{
				Help();
			}
		}

		private void Help()
		{
			// With no explore left on the world map there is nothing to send, so the panel just
			// closes.
			if (WorldMapManager.Instance.Explore.IsNull)
			{
				gameObject.GetComponent<UIComponent>().End();
				return;
			}

			WorldMapManager.Instance.ExploreEvent(
				(JsonValue json) => 
					{
					// This runs only after the world map answers. The reward and cost from this
					// help's info are applied, the panel closes and the task system is told.
					RewardManager.Instance.ProcessCurrency(help.HelpInfo.Reward, help.HelpInfo.Cost, help.transform, null);
						
						gameObject.GetComponent<UIComponent>().End();

						TaskEventManager.Instance.OnExploreHelp();
						
					}, 
				true);
		}

		private void OnCloseClick()
		{
			ConfirmDlg.CreateConfirm(
				delegate(GameObject confirmBtn)
			{
				mBehavior.GetComponent<UIComponent>().End();
			},
				null,
				LanguageTool.GetText("explore_help_exit_hit"));
		}
    }
}
