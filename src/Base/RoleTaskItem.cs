/*
 * One row in the role panel's task list. Set compares the work's unlock level with the role's
 * level to decide which buttons, time, rewards, cost and lock text to show. The action and upgrade
 * buttons do nothing themselves. They invoke onAction with the work id, or onUpgrade, both of
 * which the owning panel assigns after Set.
 */
using UnityEngine;
using Basic;

namespace Base
{
	public class RoleTaskItem : LMonoBehaviour
	{
		public EventNotificationCenter.Callback<int> onAction;
		public EventNotificationCenter.Callback onUpgrade;

		private RoleWorkConfig workConfig;

		private UILabel title;
		private UILabel time;
		private UIGrid grid;
		private UIButton actionBtn;
		private UISprite lockSpr;
		private UILabel lockLabel;
		private UIButton upgradeBtn;
		private GameObject disBtnObj;
		private KnapsackItemController costCtrl;

		public RoleTaskItem(LSharpBehavior behavior) : base(behavior)
		{
			title = behavior.GetLabel("RoleTaskItem_Title");
			UIHelper.SetRedTitleLabel(title);
			time = behavior.GetLabel("RoleTaskItem_Time");
			grid = behavior.GetGrid("KnapGrid");
			actionBtn = behavior.GetBtn("ActionBtn");
			lockSpr = behavior.GetSprite("LockSpr");
			UILabel label = behavior.GetLabel("ActionLabel");
			UIHelper.SetGreenBtnLabel(label);
			label.text = behavior.GetLabel("DisLabel").text = LanguageTool.GetText(LanguageRoleKeys.role_action);
			lockLabel = behavior.GetLabel("RoleTaskLabel");
			UIHelper.SetBrownLabel(lockLabel);
			// The lock text stays hidden unless Set finds the work still locked.
			lockLabel.enabled = false;

			upgradeBtn = behavior.GetBtn("UpgradeBtn");
			behavior.GetLabel("UpgradeLabel").text = LanguageTool.GetText("level_up_label");
			disBtnObj = behavior.GetCtrl("DisBtn");
			disBtnObj.SetActive(false);
			costCtrl = LSharpHelper.GetLSharp<KnapsackItemController>(behavior.GetCtrl("Cost"));
			costCtrl.gameObject.SetActive(false);

			EventDelegate.Add(actionBtn.onClick, OnAction);
			EventDelegate.Add(upgradeBtn.onClick, OnUpgrade);
		}

		public void Set(RoleWorkConfig config, RoleBuildingData roleData, KnapsackItemController ctrl)
		{
			workConfig = config;
			title.text = GlobalFormat.RoleWorkName(config.ID);

			// Levels still needed: a level 5 work with a level 4 role gives 1, and of the three
			// buttons only the upgrade button shows. A value of 0 or less shows the action button
			// and time; 2 or more shows the disabled button.
			int level = config.Level - roleData.Level;
			
			upgradeBtn.gameObject.SetActive(level == 1);
			actionBtn.gameObject.SetActive(level <= 0);
			disBtnObj.SetActive(level > 1);

			time.text = level > 0 ? string.Empty : Timer.GetFormatTime(config.LimitTime, true);

			//Show Reward
			if (level <= 0)
			{
				RewardInfo info = roleData.GetRoleWorkInfo(workConfig.ID).Reward;
				if (info != null)
				{
					GameObject obj = null;
					// Three fixed reward slots: item types 101 and 100003, then either the first
					// other reward item or, for a drop with a box quality, the drop's icon with no
					// count.
					for (int i = 0; i < 3; i++)
					{
						// Slots are clones of the item template the panel passes in, so they share
						// its layout.
						obj = NGUITools.AddChild(grid.gameObject, ctrl.gameObject);
						obj.SetActive(true);
						KnapsackItemController itemCtrl = LSharpHelper.GetLSharp<KnapsackItemController>(obj);

						if (i == 0)
							itemCtrl.Refresh(info.GetItem(101), false);
						else if (i == 1)
							itemCtrl.Refresh(info.GetItem(100003), false);
						else
						{
							DropConfig dropConfg = DropManager.Instance.GetConfig(config.DropID);
							if (dropConfg.Quality == BoxQuality.None)
							{
								var rewardItem = roleData.GetRoleWorkInfo(config.ID).Reward.GetItems();
								KnapsackItem item = rewardItem.Find(r => r.GetItemType() != 101 && r.GetItemType() != 100003);
								itemCtrl.Refresh(item, false);
							}
							else
							{
								itemCtrl.icon.spriteName = dropConfg.Icon;
								itemCtrl.numTxt.text = string.Empty;
							}
						}
					}
					grid.Reposition();
				}

				CostInfo cost = roleData.GetRoleWorkInfo(workConfig.ID).Cost;
				if (cost != null)
				{
					// Only the first cost item is shown, in the single Cost slot.
					if (cost.GetItems().Count > 0)
					{
						costCtrl.gameObject.SetActive(true);
						costCtrl.RefreshCost2(cost.GetItems()[0], false);
					}
				}
			}
			else
			{
				lockLabel.enabled = true;
				// Locked works show the building name and the level at which they open.
				lockLabel.text = LanguageTool.GetText(LanguageRoleKeys.role_work_open, roleData.build.config.Name, workConfig.Level);
			}
		}

		private void OnAction()
		{
			if (onAction != null)
			{
				onAction(workConfig.ID);
			}
		}

		private void OnUpgrade()
		{
			if (onUpgrade != null)
			{
				onUpgrade();
			}
		}
	}
}
