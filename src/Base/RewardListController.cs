/*
 * Shows a list of rewards the player just received. Create queues the panel creation through
 * UIManager.DelayUIOpera instead of building it at once. Init fills the title and sizes the grid,
 * and the grid callback renders one item per index. The reward's currency is processed only when
 * the panel is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using Basic;

namespace Base
{
    public class RewardListController : LMonoBehaviour
    {
        private const string GUI_PATH = "RewardListPanel";
        private UILabel titleLabel;

        private UIGridEx rewardGrid;
        private GameObject effectObj;

        private RewardInfo reward;

        public RewardListController(LSharpBehavior behavior)
            : base(behavior)
        {
            titleLabel = mBehavior.GetLabel("Title");

            rewardGrid = mBehavior.GetCtrl("RewardGrid").GetComponent<UIGridEx>();
            rewardGrid.onInitializeItem = OnInitializeItem;

            effectObj = mBehavior.GetCtrl("Effect");

            mBehavior.GetTextPair("TitleSuccess").Replace("buy_success_title");

            UILabel btnLabel = mBehavior.GetLabel("ConfirmBtn_Label");
            btnLabel.text = LanguageTool.GetText("reward_list_confirm");
            UIHelper.SetYellowBtnLabel(btnLabel);
        }

        public static void Create(RewardInfo reward, RewardTitleType type)
        {
            // The panel is built inside the delayed operation, so Init runs only when UIManager
            // executes it.
            UIManager.GetInstance().DelayUIOpera(() =>
                {
                    GameObject panelObj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);

                    RewardListController ctrl = BaseBehavior.GetControllerObj<RewardListController>(panelObj);
                    ctrl.Init(reward, type);
                });
        }

        public void Init(RewardInfo rewardInfo, RewardTitleType type)
        {
            // The title template takes a second localized text whose key comes from the lowercased
            // enum name; a type named Daily would read the key "reward_type_daily".
            titleLabel.text = string.Format(LanguageManager.GetInstance().GetText("reward_list_title"), LanguageManager.GetInstance().GetText(string.Format("reward_type_{0}", type.ToString().ToLower())));
            reward = rewardInfo;
            // reward is stored before the grid is resized, so OnInitializeItem can read it for
            // every cell.
            List<KnapsackItem> rewardList = reward.GetItems();
            int num = rewardList.Count;


            // The second argument is true only when there are more than five items.
            rewardGrid.Resize(num, num > 5, false);
            effectObj.SetActive(true);
            
        }

        private void OnInitializeItem(GameObject obj, int index)
        {
            // The cell index is used directly on reward.GetItems(), so the cell order follows the
            // reward's item order.
            KnapsackItem item = reward.GetItems()[index];
            KnapsackItemController itemCtrl = obj.GetLSharp<KnapsackItemController>();
            itemCtrl.Refresh(item, false);
            itemCtrl.icon.MakePixelPerfect();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Currency is applied when the panel closes, not when it opens.
            RewardManager.Instance.ProcessCurrency(reward, null, null);
        }
    }
}
