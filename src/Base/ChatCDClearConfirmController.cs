/*
 * Shows a confirmation dialog for clearing a chat cooldown, with a cost item and a confirm button.
 * Create loads the dialog prefab, whose constructor finds the child widgets and fills the
 * localized labels; Create then attaches the caller's confirm callback and shows the cost. Closing
 * is separate and goes through OnEnd.
 */
using Basic;
namespace Base
{
    using UnityEngine;


    public class ChatCDClearConfirmController : LMonoBehaviour
    {
        private const string CHAT_CFM_DLG = "ChatCDClearConfirmDlg";
        private SystemDelegate.VoidDelegate confirmFun_;
        public static ChatCDClearConfirmController Instance;
        private KnapsackItemController costCtr;
        private UIComponent root_;//根UIComponent
        private UIButton confirmBtn;

        public ChatCDClearConfirmController(LSharpBehavior behavior) : base(behavior)
        {
            // Instance points at the most recently constructed dialog.
            Instance = this;
            root_ = this.mBehavior.gameObject.GetComponent<UIComponent>();
            costCtr = LSharpHelper.GetLSharp<KnapsackItemController>(mBehavior.GetCtrl("CostItem"));
            UIHelper.SetBlueOutlineLabel(costCtr.numTxt);
            confirmBtn = mBehavior.GetBtn("ConfirmBtn");
            //设置中文key
            UILabel label = mBehavior.GetLabel("Title");
            label.text = LanguageTool.GetText("world_chat_clear");
            UIHelper.SetDarkGreenLabel(label);
            label = mBehavior.GetLabel("confirm_label");
            label.text = LanguageTool.GetText("world_chat_confirm");
            UIHelper.SetGreenBtnLabel(label);
            label = mBehavior.GetLabel("CostTip");
            label.text = LanguageTool.GetText("business_costtip");
            UIHelper.SetBrownLabel(label);
        }

        public static GameObject Create(SystemDelegate.VoidDelegate confirmFun, CostInfo cost)
        {
            GameObject obj = AssetBundleLoad.Instance.CreateGameObject(CHAT_CFM_DLG);
            var ctr = LSharpHelper.GetLSharp<ChatCDClearConfirmController>(obj);
            // InitConfirm and InitInfo run after the constructor has resolved confirmBtn and
            // costCtr, which they both depend on.
            ctr.InitConfirm(confirmFun);
            ctr.InitInfo(cost);
            return obj;
        }

        private void InitInfo(CostInfo info)
        {
            // Only the cost entry for item id 102 is taken from the CostInfo and shown; other
            // entries in it are not displayed here.
            costCtr.Refresh(info.GetItem(102), false);
        }

        private void InitConfirm(SystemDelegate.VoidDelegate func)
        {
            confirmFun_ = func;
            // The click handler only calls func and does not close the dialog, so the callback or
            // another caller must use OnEnd for that.
            EventDelegate.Add(confirmBtn.onClick, delegate()
            {
                func();
            });
        }

        public void OnEnd()
        {
            gameObject.GetComponent<UIComponent>().End();
        }
    }

}
