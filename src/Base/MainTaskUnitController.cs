/*
 * Shows one objective of a mainline task: its formatted description, icon, clamped
 * "current/target" progress, complete marker and skip button. Init stores the line info and unit
 * config, then calls Refresh. A skip goes OnSkipClick (buy panel with the cost) → CkeckCost → Skip
 * → MainTaskManager.SkipTask, whose callback redraws this unit and the info panel's buttons.
 */
using UnityEngine;

namespace Base
{
	public class MainTaskUnitController : LMonoBehaviour {

		UILabel contentLabel;
		UILabel pbLabel;

		MainTaskIconController icon;

		GameObject completeObj;

		UIButton guideBtn;
		UIButton skipBtn;
		UIGrid btnGrid;

		MainTaskInfo taskInfo;
		MainTaskUnitConfig unitConfig;

		/// <summary>
		/// Wires the widgets and button handlers once. Refresh needs Init to have supplied taskInfo
		/// and unitConfig first.
		/// </summary>
		public MainTaskUnitController(LSharpBehavior behavior) : base(behavior)
		{
			icon = LSharpHelper.GetLSharp<MainTaskIconController>(mBehavior.GetCtrl("TaskIcon"));
			contentLabel = mBehavior.GetLabel("Content");
			UIHelper.SetBrownLabel(this.contentLabel);
			guideBtn = mBehavior.GetBtn("GuideBtn");
			skipBtn = mBehavior.GetBtn("SkipBtn");
			pbLabel = mBehavior.GetLabel("PB");

			btnGrid = mBehavior.GetGrid("BtnGrid");

			completeObj = mBehavior.GetCtrl("Complete");

			EventDelegate.Add(skipBtn.onClick, OnSkipClick);
			EventDelegate.Add(guideBtn.onClick, OnGuideClick);
			UILabel labelGuide = mBehavior.GetLabel("GuideBtnLabel");
            labelGuide.text = LanguageTool.GetText("main_task_complete_guide_btn");
			UIHelper.SetYellowBtnLabel(labelGuide);

			labelGuide = mBehavior.GetLabel("SkipBtnLabel");
			labelGuide.text = LanguageTool.GetText("main_task_skip_btn");
			UIHelper.SetBlueBtnLabel(labelGuide);
		}

		public void Init(MainTaskInfo info, MainTaskUnitConfig config)
		{
			taskInfo = info;
			unitConfig = config;
			Refresh();
		}

		void Refresh()
		{
			// Format arguments differ by type: ReapCropsResource and BuildCount pass the amount
			// first and the name second, while TradeIslandFavor, RoleLv and ResCount pass the name
			// first. RoleLv names its key through BuildingName.
			switch(unitConfig.Info.TaskType)
			{
			case TaskRequestType.ReapCropsResource:
				contentLabel.text = string.Format(unitConfig.Content, unitConfig.Info.Value, GlobalFormat.KnapsackItemName(unitConfig.Info.Key));
				break;
			case TaskRequestType.BuildCount:
				contentLabel.text = string.Format(unitConfig.Content, unitConfig.Info.Value, GlobalFormat.BuildingName(unitConfig.Info.Key));
				break;
			case TaskRequestType.TradeIslandFavor:
				contentLabel.text = string.Format(unitConfig.Content, GlobalFormat.TradeIslandName(unitConfig.Info.Key), unitConfig.Info.Value);
				break;
			case TaskRequestType.RoleLv:
				contentLabel.text = string.Format(unitConfig.Content, GlobalFormat.BuildingName(unitConfig.Info.Key), unitConfig.Info.Value);
				break;
			case TaskRequestType.ResCount:
				contentLabel.text = string.Format(unitConfig.Content, GlobalFormat.KnapsackItemName(unitConfig.Info.Key), unitConfig.Info.Value);
				break;
			default:
				contentLabel.text = string.Format(unitConfig.Content, unitConfig.Info.Value);
				break;
			}

			icon.Init(unitConfig.Icon);

            int c = taskInfo.GetValue(unitConfig.Info.TaskID);
            int n = unitConfig.Info.Value;
            // Progress is clamped to the target. Example: 12 of 10 shows "10/10".
            pbLabel.text = string.Format("{0}/{1}", Mathf.Min(n, c), n);
			if (c < n)
				UIHelper.FullStatus(pbLabel, ColorType.RedOutline);
			else
				UIHelper.SetDarkGreenLabel(pbLabel);
			
			completeObj.SetActive(c >= n);
			// Skip shows only for an incomplete unit whose SkipCost is nonzero. The guide button
			// is always hidden, and the grid is repositioned after these visibility changes.
			skipBtn.gameObject.SetActive(unitConfig.SkipCost != 0 && c < n);
			guideBtn.gameObject.SetActive(false);
			btnGrid.Reposition();
		}

		void OnSkipClick()
		{
			BuyPanelController.Create(LanguageTool.GetText("main_task_skip_title"), taskInfo.GetSkipCost(unitConfig), CkeckCost);
		}

		void CkeckCost()
		{
			// Skips at once when CostCheck returns true; otherwise Skip is handed to CostCheck as
			// its callback.
			if (RewardManager.Instance.CostCheck(taskInfo.GetSkipCost(unitConfig), true, Skip))
				Skip();
		}

		void Skip()
		{
			MainTaskManager.Instance.SkipTask(taskInfo, unitConfig, ()=>
				{
					Refresh();
					MainTaskInfoController.Instance.RefreshBtn();//update complete btn
				} );
		}

		void OnGuideClick()
		{

		}
	}
}
