/*
 * Runs the dialog for the current recovery offer. The constructor reads RecoverManager's Cost and
 * Reward at once, so the manager must hold a filled offer before the panel is created. Confirm
 * pays through RewardManager's cost check and then completes the offer, using the building's model
 * transform as the anchor. Cancel deletes the offer, and close only ends the panel. Create assigns
 * the building after the object is built, and only the confirm path reads it.
 */
using Basic;
namespace Base
{
    public class RecoverPanelController : LMonoBehaviour
    {
        private const string GUI_PATH = "RecoverPanel";
        private NpcTalkController talkCtrl;

        private KnapsackItemController costItem;

        private KnapsackItemController rewardItem;

        private Building build;

        public RecoverPanelController(LSharpBehavior behavior) : base(behavior)
        {
            talkCtrl = mBehavior.GetCtrl("TalkCtrl").GetLSharp<NpcTalkController>();
            talkCtrl.Init(this);
            UIHelper.SetBrownLabel(talkCtrl.talkLabel);

            costItem = mBehavior.GetCtrl("CostItem").GetLSharp<KnapsackItemController>();
            UIHelper.SetBrownLabel(costItem.numTxt);
            rewardItem = mBehavior.GetCtrl("RewardItem").GetLSharp<KnapsackItemController>();
            UIHelper.SetBrownLabel(rewardItem.numTxt);

            UILabel lbl = mBehavior.GetLabel("ConfirmBtn_Label");
            lbl.text = LanguageTool.GetText("recover_confirm_label");
            UIHelper.SetYellowBtnLabel(lbl);
            lbl = mBehavior.GetLabel("CancelBtn_Label");
            lbl.text = LanguageTool.GetText("recover_cancel_label");
            UIHelper.SetYellowBtnLabel(lbl);
            lbl = mBehavior.GetLabel("CloseBtn_Label");
            lbl.text = LanguageTool.GetText("recover_close_label");
            UIHelper.SetYellowBtnLabel(lbl);

            Init();

            EventDelegate.Add(mBehavior.GetBtn("ConfirmBtn").onClick, OnConfirmClick);
            EventDelegate.Add(mBehavior.GetBtn("CancelBtn").onClick, OnCancelClick);
            EventDelegate.Add(mBehavior.GetBtn("CloseBtn").onClick, OnCloseClick);
        }

        public static void Create(Building build )
        {
            var obj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            obj.GetLSharp<RecoverPanelController>().SetBuild(build);
        }

        private void SetBuild(Building build)
        {
            this.build = build;
        }

        private void Init()
        {
            // Only the first item of the cost and of the reward is shown.
            KnapsackItem item = RecoverManager.Instance.Cost.GetItems()[0];
            talkCtrl.SetContent(LanguageTool.GetText("recover_content"));
            costItem.Refresh(item, false);
            rewardItem.Refresh(RecoverManager.Instance.Reward.GetItems()[0], false);
        }

        private void OnConfirmClick()
        {
            // CompleteRecover is also handed to CostCheck as a callback. When the check returns
            // true it runs here directly.
            if (RewardManager.Instance.CostCheck(RecoverManager.Instance.Cost, true, CompleteRecover))
            {
                CompleteRecover();
            }
        }

        private void CompleteRecover()
        {
            // The building's data must be a RecoverBuildingData, or the cast throws. The panel
            // ends after the request is queued, without waiting for the reply.
            RecoverManager.Instance.CompleteRecover(((RecoverBuildingData)build.data).ModelTrans);
            mBehavior.GetComponent<UIComponent>().End();
        }

        private void OnCancelClick()
        {
            RecoverManager.Instance.DeleteRecover();
            mBehavior.GetComponent<UIComponent>().End();
        }

        private void OnCloseClick()
        {
            mBehavior.GetComponent<UIComponent>().End();
        }
    }
}
