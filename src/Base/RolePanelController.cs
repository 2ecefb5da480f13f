/*
 * Shows one role's detail panel, which switches between a task view and an upgrade view and sends
 * task and upgrade requests through the role's RoleBuilding. Create instantiates the prefab and
 * immediately calls Set, which stores roleData for the handlers. Set fills the task list from
 * RoleWorkManager's configs for the role. Unless the role is at max level, it also fills the
 * upgrade costs, and it subscribes to the role's change and upgrade events. Knapsack count changes
 * re-run the cost check that drives the upgrade button's animation, and OnDestroy removes the
 * three subscriptions.
 */
using UnityEngine;
using System.Collections.Generic;
using Basic;

namespace Base
{
public class RolePanelController : LMonoBehaviour
{
	private const string GUI_PATH = "RolePanel";

	private RoleBuildingData roleData;

	private UILabel nameLabel;
	private UILabel levelLabel;
	private UISprite headSpr;
	private KnapsackItemController knapCtrl;
	
	private GameObject taskItem;
	private GameObject taskObj;
	private GameObject upgradeObj;
	private UIButton upgradeBtn;
	private Transform iconAnchor;
	private UIButton taskBtn;
	private UIGrid taskGrid;
	private UILabel upgradeTitle;
	private UILabel currentLvLabel;
	private UILabel nextLvLabel;
	private UILabel currentEnvLabel;
	private UILabel nextEnvLabel;
	private UILabel roleUpgrade;
	private UILabel roleTask;
	private UIGrid upgradeGrid;
	private UISprite knapSpr;
	private UIGrid knapGrid;

	public RolePanelController(LSharpBehavior behavior) : base(behavior)
	{
		nameLabel = behavior.GetLabel("Info_Task_RoleName");
		levelLabel = behavior.GetLabel("Info_Task_RoleLevel");
		headSpr = behavior.GetSprite("Info_Task_RoleHead");
		// Item template: cloned into the upgrade cost grid here and handed to each RoleTaskItem
		// for its reward icons.
		knapCtrl = LSharpHelper.GetLSharp<KnapsackItemController>(behavior.GetCtrl("Info_KnapItem"));
		taskGrid = behavior.GetGrid("Info_Task_Grid");
		taskItem = behavior.GetCtrl("RoleTaskItem");
		// Hidden template row; SetTaskInfo clones it once per work config and activates each
		// clone.
		taskItem.SetActive(false);
		taskObj = behavior.GetCtrl("Info_Task");
		upgradeObj = behavior.GetCtrl("Info_Upgrade");
		upgradeBtn = behavior.GetBtn("Info_UpgradeBtn");
		iconAnchor = mBehavior.GetCtrl("IconAnchor").transform;
		taskBtn = behavior.GetBtn("Info_TaskBtn");
		taskBtn.gameObject.SetActive(false);

		upgradeTitle = behavior.GetLabel("Info_Upgrade_Title");
		UIHelper.SetRedTitleLabel(upgradeTitle);
		currentLvLabel = behavior.GetLabel("Info_Upgrade_CurrentLevel");
		nextLvLabel = behavior.GetLabel("Info_Upgrade_NextLevel");
		currentEnvLabel = behavior.GetLabel("Info_Upgrade_CurrentEnvLabel");
		nextEnvLabel = behavior.GetLabel("Info_Upgrade_NextEnvLabel");
		upgradeGrid = behavior.GetGrid("Info_UpgradeGrid");
		knapSpr = behavior.GetSprite("Info_Task_Knap");
		knapGrid = behavior.GetGrid("Info_Task_KnapGrid");

		behavior.GetLabel("Info_UpgradeBtn_Name").text = LanguageTool.GetText(LanguageRoleKeys.role_up);
		behavior.GetLabel("Info_TaskBtn_Name").text = LanguageTool.GetText(LanguageRoleKeys.role_task);

		UILabel upLabel = mBehavior.GetLabel("Info_Upgrade_Label");
		upLabel.text = LanguageTool.GetText(LanguageRoleKeys.role_up);
		UIHelper.SetGreenBtnLabel(upLabel);

		EventDelegate.Add(upgradeBtn.onClick, OnUpgradeClick);
		EventDelegate.Add(taskBtn.onClick, OnTaskInfoClick);
		EventDelegate.Add(behavior.GetBtn("Info_Upgrade_Btn").onClick, OnUpgradeRole);
		// Opens on the task view: the task list and upgrade button are shown, and the upgrade view
		// and task button are hidden.
		OnTaskInfoClick();

		KnapsackManager.Instance.changeNumEvent += OnChangeNum;
	}

	public static void Create(RoleBuildingData role)
	{
		GameObject go = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
		LSharpHelper.GetLSharp<RolePanelController>(go).Set(role);
	}

	private void Set(RoleBuildingData role)
	{
		roleData = role;

		SetTaskInfo();
		// At max level the upgrade costs are not built and the button that opens the upgrade view
		// is hidden.
		if (roleData.IsMaxLevel)
		{
			upgradeBtn.gameObject.SetActive(false);
		}
		else
		{
			SetUpgradeInfo();
		}

		// OnEnd closes the panel when the role starts working; OnUpgradeSuccess closes it after a
		// level-up.
		roleData.onChange += OnEnd;
		roleData.onUpgrade += OnUpgradeSuccess;
		RefreshUpgradeBtn();
	}

	private void SetTaskInfo()
	{
		nameLabel.text = roleData.build.config.Name;
		headSpr.spriteName = GlobalFormat.RoleHeadFormat(roleData.ConfigId);
		headSpr.MakePixelPerfect();
		levelLabel.text = GlobalFormat.LVFormat(roleData.Level);

		GameObject go;
		foreach (int res in roleData.build.config.RoleRes)
		{
			// One icon per resource id in RoleRes, cloned from the inactive knapSpr template;
			// Reposition afterwards lays out the new children.
			go = NGUITools.AddChild(knapGrid.gameObject, knapSpr.gameObject);
			go.SetActive(true);
			go.GetComponent<UISprite>().spriteName = GlobalFormat.KnapsackItemFormat(res);
		}
		knapGrid.Reposition();

		GameObject obj;
		// Configs arrive sorted by Level ascending, so rows appear from lowest to highest unlock
		// level.
		List<RoleWorkConfig> workConfigs = RoleWorkManager.Instance.GetConfigByBuildID(roleData.ConfigId);

		foreach (RoleWorkConfig workConfig in workConfigs)
		{
		    obj = NGUITools.AddChild(taskGrid.gameObject, taskItem);
			obj.SetActive(true);
		    RoleTaskItem item = LSharpHelper.GetLSharp<RoleTaskItem>(obj);
		    item.Set(workConfig, roleData, knapCtrl);
		    // Row buttons call back here: the action button starts that work, and the upgrade
		    // button switches this panel to the upgrade view.
		    item.onAction = OnAction;
		    item.onUpgrade = OnUpgradeClick;
		}

		taskGrid.Reposition();
	}

	private void SetUpgradeInfo()
	{
		upgradeTitle.text = LanguageTool.GetText(LanguageRoleKeys.role_upgrade, roleData.build.config.Name);
		currentLvLabel.text = roleData.Level + string.Empty;
		nextLvLabel.text = (roleData.Level + 1) + string.Empty;
		currentEnvLabel.text = ((RoleBuilding)roleData.build.bd).GetRoleEnv(roleData) + string.Empty;
		nextEnvLabel.text = ((RoleBuilding)roleData.build.bd).GetRoleNextEnv(roleData) + string.Empty;

		GameObject obj = null;
		KnapsackItemController ctrl = null;
		// Costs are for the next level, e.g. a level 3 role reads GetCostInfoByNum(4); each cost
		// item gets its own cloned icon.
		foreach (KnapsackItem cost in roleData.build.config.GetCostInfoByNum(roleData.Level + 1).GetItems())
		{
			obj = NGUITools.AddChild(upgradeGrid.gameObject, knapCtrl.gameObject);
			obj.SetActive(true);
			ctrl = LSharpHelper.GetLSharp<KnapsackItemController>(obj);
			ctrl.normalColor = ColorType.BlueOutline;
			// Items of type 101 use RefreshCost and every other type uses RefreshCost2.
			if (cost.GetItemType() == 101)
				ctrl.RefreshCost(cost, true);
			else
				ctrl.RefreshCost2(cost, true);
		}
		upgradeGrid.Reposition();
	}

	private void OnChangeNum(int type)
	{
		RefreshUpgradeBtn();
	}

	/// <summary>
	/// Plays the upgrade button's animation when CostCheck reports the next level's cost as
	/// affordable, and stops it otherwise; CostCheck is called here with false and no callback.
	/// </summary>
	private void RefreshUpgradeBtn()
	{
		CostInfo costInfo = roleData.build.config.GetCostInfoByNum(roleData.Level + 1);
		IconAnim(RewardManager.Instance.CostCheck(costInfo, false, null));
	}

	private void OnAction(int workID)
	{
		if (roleData != null)
		{
			// A work with no cost is requested at once. Otherwise CostCheck gets the same send as
			// a callback, and a true result sends immediately.
			CostInfo cost = roleData.GetRoleWorkInfo(workID).Cost;
			if (cost == null)
				SendGetTask(workID);
			else if (RewardManager.Instance.CostCheck(cost, true, () => { SendGetTask(workID); }))
				SendGetTask(workID);
		}
	}

	private void SendGetTask(int workID)
	{
		((RoleBuilding)roleData.build.bd).SendGetTask(roleData.build, workID);
	}

	private void OnUpgradeRole()
	{
		if (roleData != null)
		{
			CostInfo costInfo = roleData.build.config.GetCostInfoByNum(roleData.Level + 1);
			if (costInfo != null)
			{
				if (RewardManager.Instance.CostCheck(costInfo, true, () => { ((RoleBuilding)roleData.build.bd).SendUpgradeRole(roleData.build); }))
					((RoleBuilding)roleData.build.bd).SendUpgradeRole(roleData.build);
			}
		}
	}

	private void OnUpgradeSuccess(int level)
	{
		// Closes the panel once the upgrade is reported, switching CloseUp off on the mask
		// producer first.
		mBehavior.GetComponent<CloseUpMaskLayerProducer>().CloseUp = false;
		mBehavior.GetComponent<UIComponent>().End();
	}

	private void OnUpgradeClick()
	{
		SetState(true);
	}

	private void OnTaskInfoClick()
	{
		SetState(false);
	}

	private void SetState(bool state)
	{
		// true shows the upgrade view and task button, and false shows the task view and upgrade
		// button; one view stays active plus the button leading to the other.
		upgradeObj.SetActive(state);
		upgradeBtn.gameObject.SetActive(!state);
		taskObj.SetActive(!state);
		this.taskBtn.gameObject.SetActive(state);
	}

	private void OnEnd()
	{
		// Any change other than entering Work leaves the panel open.
		if (roleData.Current == RoleState.Work)
		{
			mBehavior.GetComponent<UIComponent>().End();
		}
		
	}

	private void IconAnim(bool play)
	{
		UnityEngine.Animation anim = upgradeBtn.GetComponent<UnityEngine.Animation>();
		if (play)
		{
			anim.Stop();
			anim.Play("UpBtnAnim");
		}
		else
		{
			anim.Stop();
			// After stopping, the anchor and button are put back to zero offset, unit scale and no
			// rotation.
			iconAnchor.transform.localPosition = Vector3.zero;
			upgradeBtn.transform.localScale = Vector3.one;
			upgradeBtn.transform.localEulerAngles = Vector3.zero;
		}
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		roleData.onChange -= OnEnd;
		roleData.onUpgrade -= OnUpgradeSuccess;
		// The knapsack subscription is added in the constructor, and the role subscriptions are
		// added in Set.
		KnapsackManager.Instance.changeNumEvent -= OnChangeNum;
	}
}
}
