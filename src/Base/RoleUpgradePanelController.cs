/*
 * Shows the rewards for reaching a role level. Create instantiates the prefab and calls Set with a
 * role id and level. Set reads the reward from RoleRewardManager, clones an item icon per reward
 * item into the scroll grid, and sets the level and dialog text.
 */
using UnityEngine;
using Basic;

namespace Base
{
	public class RoleUpgradePanelController : LMonoBehaviour
	{
		private const string GUI_PATH = "RoleUpgradePanel";

		private UILabel levelLabel;
		private UILabel contentLabel;
		private UIScrollView sv;
		private UIGrid grid;
		private GameObject knapObj;
		private RewardInfo reward;

		public RoleUpgradePanelController(LSharpBehavior behavior) : base(behavior)
		{
			levelLabel = mBehavior.GetLabel("Level");
			contentLabel = mBehavior.GetLabel("NPCLeftDialogContent");
			UIHelper.SetBrownLabel(contentLabel);
			UILabel titleLabel = mBehavior.GetLabel("Title");
			titleLabel.text = LanguageTool.GetText(LanguageRoleKeys.role_upgrade_reward);
			UIHelper.SetBrownLabel(titleLabel);

			sv = mBehavior.GetScrollView("Info_SV");
			grid = mBehavior.GetGrid("Info_Grid");
			knapObj = mBehavior.GetCtrl("Info_KnapItem");
		}

		public static void Create(int roleId, int level)
		{
			GameObject go = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
			LSharpHelper.GetLSharp<RoleUpgradePanelController>(go).Set(roleId, level);
		}

		private void Set(int roleId, int level)
		{
			levelLabel.text = level + string.Empty;
			KnapsackItemController ctrl = null;
			reward = RoleRewardManager.Instance.GetRewardInfo(roleId, level);
			// Every level above 1 doubles each shown reward amount; RoleRewardManager's stored
			// RewardInfo is left unchanged.
			bool doubleAmount = level > 1;
			foreach (KnapsackItem item in reward.GetItems())
			{
				ctrl = LSharpHelper.GetLSharp<KnapsackItemController>(NGUITools.AddChild(grid.gameObject, knapObj));
				ctrl.gameObject.SetActive(true);
				// For example, a stored count of 5 shows as 10 at level 2 and as 5 at level 1.
				ctrl.Refresh(item.GetItemType(), item.GetNum() * (doubleAmount ? 2 : 1), true);
			}
			grid.Reposition();
			// Reset after Reposition so the scroll view starts at the first icon.
			sv.ResetPosition();

			contentLabel.text = GlobalFormat.GetRoleUpgradeTxt(roleId, level);
		}
	}
}
