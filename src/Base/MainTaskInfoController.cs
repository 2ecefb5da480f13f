/*
 * Shows the detail panel for one MainTaskInfo: its title, a grid of rewards, a grid of task units,
 * and either a complete button or a confirm button depending on progress. Create closes all open
 * UI, builds the panel and hands the info to Init, which sizes both grids. Completing ends the
 * panel, plays the end dialog and only then asks MainTaskManager to complete the task.
 */
#region using

using System;
using UnityEngine;
using Basic;

#endregion

namespace Base
{
public class MainTaskInfoController : LMonoBehaviour
{
    private const string GUI_PATH = "MainTaskInfoPanel";

    public static MainTaskInfoController Instance;

    private UILabel titleLabel;

    private GameObject btnObj;
    private UILabel btnLabel;

    private GameObject confirmObj;

    private UIGridEx rewardGrid;

    private UIGridEx unitGrid;

    private MainTaskInfo taskInfo;

    public MainTaskInfoController(LSharpBehavior behavior) : base(behavior)
    {
        titleLabel = mBehavior.GetLabel("Title");
        UIHelper.SetLabelType(titleLabel, ColorType.WhiteNormal, ColorType.TitleRedOutline, UILabel.Effect.Outline8AndShadow);

        rewardGrid = mBehavior.GetChildComponent<UIGridEx>("Reward");
        rewardGrid.onInitializeItem = OnInitializeRewardItem;

        unitGrid = mBehavior.GetChildComponent<UIGridEx>("UnitGrid");
        unitGrid.onInitializeItem = OnInitializeUnitGrid;

        var label = mBehavior.GetLabel("Btn_Label");
        label.text = LanguageTool.GetText("main_task_complete_btn");
        UIHelper.SetGreenBtnLabel(label);

        label = mBehavior.GetLabel("RewardLabel");
        label.text = LanguageTool.GetText("main_task_reward_label");
        UIHelper.SetBrownLabel(label);

        label = mBehavior.GetLabel("ConfirmBtn_Label");
        label.text = LanguageTool.GetText("exp_reward_confirm");
        UIHelper.SetGreenBtnLabel(label);

        btnObj = mBehavior.GetCtrl("Btn");
        EventDelegate.Add(btnObj.GetComponent<UIButton>().onClick, OnBtnClick);

        confirmObj = mBehavior.GetCtrl("ConfirmBtn");
        // The confirm button simply ends the panel's UIComponent and does nothing else.
        EventDelegate.Add(confirmObj.GetComponent<UIButton>().onClick, mBehavior.GetComponent<UIComponent>().End);
    }

	public static void Create(MainTaskInfo info)
	{
        // Null info and lines that are still new are ignored. New lines go through the accept
        // dialog in MainTaskItem instead.
        if (info == null || MainTaskManager.Instance.IsNewTask(info.LineID))
        {
            return;
        }

        // All open UI is closed, with argument 1, before this panel is created.
        UIManager.GetInstance().CloseAllUI(1);
		var obj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
		Instance = LSharpHelper.GetLSharp<MainTaskInfoController>(obj);
        Instance.Init(info);
    }

	public override void OnDestroy()
	{
		base.OnDestroy();
		Instance = null;
	}

	private void OnInitializeRewardItem(GameObject obj, int index)
	{
		var item = LSharpHelper.GetLSharp<KnapsackItemController>(obj);
        item.normalColor = ColorType.Brown;
		// Each reward count is drawn with the format "X{0}".
		item.format = "X{0}";
        item.Refresh(taskInfo.Config.Reward.GetItems()[index], false);
    }

    private void OnInitializeUnitGrid(GameObject obj, int index)
    {
        var item = LSharpHelper.GetLSharp<MainTaskUnitController>(obj);
        item.Init(taskInfo, taskInfo.Config.UnitList[index]);
    }

	private void Init(MainTaskInfo info)
	{
        // taskInfo has to be set before the grids are resized, because their item callbacks read
        // taskInfo.Config.
        taskInfo = info;
		rewardGrid.Resize(taskInfo.Config.Reward.GetItems().Count, false, false);

        unitGrid.Resize(taskInfo.Config.UnitList.Count, false, false);

		titleLabel.text = taskInfo.Config.Title;

        RefreshBtn();
	}

    /// <summary>
    /// Shows only one of the two buttons and can be called again after progress changes to swap
    /// them.
    /// </summary>
    public void RefreshBtn()
    {
        bool isComplete = taskInfo.IsComplete();
        btnObj.SetActive(isComplete);
        confirmObj.SetActive(!isComplete);
    }

    private void OnBtnClick()
	{		
		// Completion is checked again on click, because progress may have changed since the
		// buttons were last refreshed.
		if (!taskInfo.IsComplete())
		{
			return;
		}
        gameObject.GetComponent<UIComponent>().End();
        // CompleteTask runs only when the end dialog finishes its callback, not when the button is
        // clicked.
        NpcDialogController.CreateDialog(taskInfo.Config.EndTalkId, () =>
        {
            MainTaskManager.Instance.CompleteTask(taskInfo, null);
        });
    }

}
}
