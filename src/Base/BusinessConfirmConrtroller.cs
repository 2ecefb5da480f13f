/*
 * Modal confirmation for filling a buy order. Create instantiates the dialog, stores the confirm
 * callback and fills two item widgets. One widget shows the gain, item 101 times the order's
 * Price, as +N. The other shows the payment, the requested resource and count, as -N with a red
 * outline. Only the confirm button is wired here, and clicking it runs the stored callback and
 * then ends the dialog.
 */
using UnityEngine;
using Basic;

namespace Base
{
    public class BusinessConfirmConrtroller : LMonoBehaviour //Transaction 交易
    {
        private const string BUSINESS_CFM_DLG = "BusinessConfirmDlg";
        /// <summary>
        /// Callback passed to Create. It may be null, in which case confirming only closes the
        /// dialog.
        /// </summary>
        UIEventListener.VoidDelegate confirmFun_;

        protected KnapsackItemController resCtr;
        protected KnapsackItemController costCtr;

        private UIComponent root_;

        GameObject confirmBtn;

        public BusinessConfirmConrtroller(LSharpBehavior behavior) : base(behavior)
        {
            root_ = mBehavior.gameObject.GetComponent<UIComponent>();

            resCtr = LSharpHelper.GetLSharp<KnapsackItemController>(mBehavior.GetCtrl("ResItem"));
            // The trailing space in the format is part of the displayed text, so 500 renders as
            // "+500 ".
            resCtr.format = "+{0} ";
            UIHelper.EnoughStatus(resCtr.numTxt);
            costCtr = LSharpHelper.GetLSharp<KnapsackItemController>(mBehavior.GetCtrl("CostItem"));
            costCtr.format = "-{0} ";
            UIHelper.FullStatus(costCtr.numTxt , ColorType.RedOutline);

            UILabel title = mBehavior.GetLabel("Title");
            title.text = LanguageTool.GetText("business_confirm");
            UIHelper.SetDarkGreenLabel(title);

            UILabel descLabel = mBehavior.GetLabel("Detail");
            descLabel.text = LanguageTool.GetText("business_confirm_detail");
            UIHelper.SetBrownLabel(descLabel);

            UILabel exchangeLabel = mBehavior.GetLabel("confirm_label");
            exchangeLabel.text = LanguageTool.GetText("business_confirm");
            UIHelper.SetGreenBtnLabel(exchangeLabel);

            UILabel resTipLabel = mBehavior.GetLabel("ResTip");
            resTipLabel.text = LanguageTool.GetText("business_restip");
            UIHelper.SetBrownLabel(resTipLabel);

            UILabel costTipLabel = mBehavior.GetLabel("CostTip");
            costTipLabel.text = LanguageTool.GetText("business_costtip");
            UIHelper.SetBrownLabel(costTipLabel);

            confirmBtn = mBehavior.GetCtrl("ConfirmBtn");
        }

        public static GameObject Create( UIEventListener.VoidDelegate confirmFun, BusinessItemInfo info)
        {
            GameObject go = AssetBundleLoad.Instance.CreateGameObject(BUSINESS_CFM_DLG);
            BusinessConfirmConrtroller dlg = LSharpHelper.GetLSharp<BusinessConfirmConrtroller>(go);
            dlg.InitConfirm( confirmFun);
            dlg.InitInfo(info);

            return go;
        }

        void InitInfo(BusinessItemInfo info)
        {
            resCtr.Refresh(KnapsackItem.Create(101, info.Price), false);
            costCtr.Refresh(KnapsackItem.Create(info.ResID, info.Num), false);
        }

        void InitConfirm( UIEventListener.VoidDelegate func)
        {
            confirmFun_ = func;

            // Assigning onClick replaces any earlier handler on the button rather than adding one.
            UIEventListener.Get(confirmBtn).onClick = OnCloseDlg;
        }

        void OnCloseDlg(GameObject go)
        {
            // The callback runs before root_.End. The go check keeps it from firing for any other
            // object routed here, and the dialog ends either way.
            if (confirmFun_ != null && go == confirmBtn)
            {
                confirmFun_(go);
            }

            root_.End();
        }
    }
}
