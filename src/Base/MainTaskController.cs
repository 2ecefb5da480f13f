/*
 * Runs the main-task list panel as a singleton that other code reaches through Instance, builds
 * lazily in Create and registers as a main UI single tool. PrivateRefresh puts the task ids in
 * order and resizes the grid, whose items read that order back through IsNew and GetOldPosition to
 * animate. Toggle, Show and Close open and collapse the list. The hit marker shows only while the
 * list is collapsed. A level-up event moves the panel onto the notify button, and OnDestroy clears
 * Instance and removes that listener.
 */
#region using

using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween.Core;
using Holoville.HOTween;

#endregion

namespace Base
{
public class MainTaskController : LMonoBehaviour, IMainUISingleTool
{
	private const string GUI_PATH = "MainTaskPanel"; 
	public static MainTaskController Instance;

    private UIGridEx itemGrid;
	private TweenScale listAnim;
	public bool isActlve;
	private TweenScale hitAnim;
	private bool refreshPause;
	

	private List<int> taskList = new List<int>();
	/// <summary>
	/// Holds a copy of the order from the last refresh, so items can tell new ids from moved ones.
	/// </summary>
	private List<int> idToIndex = new List<int>();

    private bool isHitActive;

    public MainTaskController(LSharpBehavior behavior) : base(behavior)
	{
        Instance = this;
        MainUISingleToolController.Instance.Add(this);

		listAnim = mBehavior.GetCtrl("ListAnchor").GetComponent<TweenScale>();
		// The list starts collapsed, with isActlve false, so the first Toggle opens it.
		listAnim.PlayReverse();

        itemGrid = mBehavior.GetChildComponent<UIGridEx>("TaskGrid");
        itemGrid.onInitializeItem = OnInitializeItem;

        var panel = GetComponentInChildren<UIPanel>();
        var pp = gameObject.GetComponentInParent<UIPanel>();
        // Shifts this panel's depth and sorting order by the parent panel's values, so it keeps
        // its order relative to that panel.
        panel.depth += pp.depth;
        panel.sortingOrder += pp.sortingOrder;

        ResetPos();

        var label = mBehavior.GetLabel("HitLabel");
        label.text = LanguageTool.GetText("main_task_hit");
        UIHelper.SetBrownLabel(label);
        hitAnim = mBehavior.GetCtrl("HitAnchor").GetComponent<TweenScale>();

        EventNotificationCenter.GetInstance().AddListener<int, int>("player_level_up", OnLevelUp);
	}

    public static void Create()
    {
        Create(0);
    }

    /// <summary>
    /// A taskId of 0 toggles the list. Any other id opens the list if needed and then shows that
    /// task's details, but only when no detail panel is open.
    /// </summary>
    public static void Create(int taskId)
	{
		if (Instance == null)
		{
			var obj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            UIHelper.ResetTransform(obj,MainUIController.Instance.mainTaskTrans, true);

			Instance = LSharpHelper.GetLSharp<MainTaskController>(obj);
        }
        if (taskId == 0)
        {
            Instance.Toggle();
        }
        else if (MainTaskInfoController.Instance == null)
        {
            if (!Instance.isActlve)
            {
                Instance.Toggle();
            }
            MainTaskInfoController.Create(MainTaskManager.Instance.GetInfo(taskId));
            Instance.Refresh();
        }
	}

    public static void HitActive(bool active)
    {
        // Create() makes the panel and toggles it open, and the extra Toggle collapses it again,
        // so a newly built panel starts closed with the marker able to show.
        if (Instance == null)
        {
            Create();
            Instance.Toggle();        
        }
        Instance.ShowHit(active);
    }

    private void OnLevelUp(int pre, int cur)
    {
        ResetPos();
    }

    private void ResetPos()
    {
        OpButton btn = NotifyManager.Instance.GetOpBtn(MainTaskManager.NOTIFY_ID);
        if (btn == null)
        {
            return;
        }
        transform.position = btn.transform.position;
    }

	public bool IsNew(int id)
	{
		return !idToIndex.Contains(id);
	}

	public Vector3 GetOldPosition(int id)
	{
		// Lays items along x by index. For example, index 2 with cellWidth 100 gives (200, 0, 0).
		// An unknown id has IndexOf -1 and gives -cellWidth, so callers check IsNew first.
		return new Vector3(itemGrid.Grid.cellWidth * idToIndex.IndexOf(id), 0, 0);
	}

	public void Refresh()
	{
        // While paused, only GuideRefresh and CompleteAnim rebuild the list, because they call
        // PrivateRefresh directly.
        if (refreshPause)
        {
            return;
        }

        PrivateRefresh();
    }

    public void GuideRefresh()
    { 
        // Destroying the children first makes every item get created and initialized again.
        itemGrid.DestroyChildren();
        PrivateRefresh();
    }

    private void PrivateRefresh()
    {
        taskList.Clear();

        var curTaskList = MainTaskManager.Instance.GetCurTaskList();
        var incompleteTaskList = curTaskList.FindAll(m => !MainTaskManager.Instance.GetInfo(m).IsComplete());
        // Orders completed current tasks first, then enabled tasks, then incomplete ones. For
        // example, with current tasks [5, 7, 9] where only 7 is incomplete, the order is 5, 9, the
        // enabled ids, then 7.
        curTaskList.RemoveAll(incompleteTaskList.Contains);
        taskList.AddRange(curTaskList);

        taskList.AddRange(MainTaskManager.Instance.GetEnableTaskList());

        taskList.AddRange(incompleteTaskList);

        itemGrid.Resize(taskList.Count, true, true);

        // idToIndex is rebuilt only after Resize, so any item initialized during Resize still
        // compares against the previous order.
        idToIndex.Clear();
        for (int i = 0; i < taskList.Count; i++)
		{
			idToIndex.Add(taskList[i]);
		}
	}

	public void CompleteAnim(int lineId, RewardInfo reward)
	{
		int index = idToIndex.IndexOf(lineId);
		if (index >= 0)
		{
            // The item is taken out at its old index before the refresh, so it can play its reward
            // animation on its own.
            var item = itemGrid.PushItem(index);
			LSharpHelper.GetLSharp<MainTaskItem>(item).PlayGetAnim(reward);
		}

        PrivateRefresh();
	}

    public void SetRefresuPause(bool isPause)
    {
        refreshPause = isPause;
    }

    public override void OnDestroy()
	{
		base.OnDestroy();
		Instance = null;
        EventNotificationCenter.GetInstance().RemoveListener<int, int>("player_level_up", OnLevelUp);
    }

	private void OnInitializeItem(GameObject obj, int index)
	{
		var item = LSharpHelper.GetLSharp<MainTaskItem>(obj);
        item.Init(taskList[index]);
	}

	private void Toggle()
	{
		isActlve = !isActlve;

		if (isActlve)
		{
			Show();
            // Opening passes this panel to the single-tool controller's Close, and collapsing
            // passes null.
            MainUISingleToolController.Instance.Close(this);
            Refresh();
		}
		else
		{
            MainUISingleToolController.Instance.Close(null);
        }
	}

    private void Show()
	{
        isActlve = true;
        listAnim.PlayForward();
        // The hit marker is hidden while the list is open.
        hitAnim.transform.localScale = Vector3.zero;
    }

	public void Close()
	{
        isActlve = false;
        listAnim.PlayReverse();

        if (isHitActive)
        {
            // Collapsing brings back the marker only if a hit is pending.
            hitAnim.transform.localScale = Vector3.one;
        }
	}

    private void ShowHit(bool active)
    {
        // A repeated request does nothing, which also stops the pop-in tween from replaying.
        if (active == isHitActive)
        {
            return;
        }

        isHitActive = active;

        if (!isHitActive)
        {
            hitAnim.transform.localScale = Vector3.zero;
        }
        else if (!isActlve)
        {
            // When the list is open, only the flag is set, and the marker appears later through
            // Close.
            hitAnim.transform.localScale = Vector3.one;
            hitAnim.PlayForward();
        }
    }
}
}
