/*
 * Builds a modal info or confirm dialog from the "InfoDlg" asset on the top-top UI layer. Each
 * public factory creates the dialog, sets its body text with InitText, wires the buttons through
 * InitInfo or InitConfirm and returns the GameObject. The confirm, background and close buttons
 * all route to OnCloseDlg. It runs the confirm callback if that button was pressed and the
 * callback is set, otherwise the close callback, and then ends the dialog. Info dialogs relabel
 * the confirm button with close text, while confirm dialogs refresh its own text pair afterwards.
 */
using UnityEngine;

namespace Base
{
    public class ConfirmDlg : LMonoBehaviour
    {
        private const string INFO_DLG_NAME = "InfoDlg";
        private BJLanguageTextPair title_;
        private BJLanguageTextPair confirm_;
        private GameObject confirmBtn_;
        private UILabel closeBtnLabel;
        private UIButton closeBtn;
        private GameObject closeBG;
        public UILabel content_;
        private UIGrid dlgGrid;
        private UIEventListener.VoidDelegate confirmFun_;
        private UIEventListener.VoidDelegate closeFun_;

        /// <summary>
        /// Looks up child controls by name. Of the factories, only CreateConfirmWithCanelBtn
        /// explicitly activates closeBtn.
        /// </summary>
        public ConfirmDlg(LSharpBehavior behavior)
            : base(behavior)
        {
            UIManager.GetInstance().CreateTopTopLayer(transform);
						//提示
            title_ = mBehavior.GetTextPair("infodlg_title");
            UIHelper.SetDarkGreenLabel(mBehavior.GetLabel("infodlg_title"));
						//回复
            confirm_ = mBehavior.GetTextPair("dialog_button_enter");
						UIHelper.SetGreenBtnLabel(confirm_.label);
            confirmBtn_ = mBehavior.GetCtrl("info_confirm_btn");

            //取消
            closeBtnLabel = mBehavior.GetLabel("close_btn_label");
            UIHelper.SetBlueBtnLabel(closeBtnLabel);
            closeBtn = mBehavior.GetBtn("close_btn");


            dlgGrid = mBehavior.GetGrid("DlgGrid");
            closeBG = mBehavior.GetCtrl("info_close_btn");

            content_ = mBehavior.GetLabel("info_content_label");

            // 默认文字为褐色，要看清楚里面每一行的TextPairFont子对象是否有颜色标记
            UIHelper.SetBrownLabel(content_);
        }

        private static ConfirmDlg Create()
        {
            GameObject confirmDlgObject = AssetBundleLoad.Instance.CreateGameObject(INFO_DLG_NAME);
            return (ConfirmDlg)LSharpHelper.GetLSharp<ConfirmDlg>(confirmDlgObject);
        }

        /**
         * 弹出错误信息对话框
         */
        public static GameObject CreateErrorInfo(JsonValue json)
        {
            // Shows the string stored under key "sc" in the JSON value.
            return CreateInfo(json.Get("sc").GetString());
        }

        /**
         * 弹出错误信息对话框
         */
        public static GameObject CreateInfo(string text)
        {
            return CreateInfoWithPivot(text, UIWidget.Pivot.Center);
        }

        /// <summary>
        /// 弹出错误信息对话框 -设置锚点
        /// </summary>
        /// <param name="pivot">锚点</param>
        public static GameObject CreateInfoWithPivot(string text, UIWidget.Pivot pivot = UIWidget.Pivot.Center)
        {
            // Passes no close callback, so OnCloseDlg runs neither callback before ending the
            // dialog.
            return CreateInfo(null, text, pivot);
        }

        /// <summary>
        /// 关闭后有回调
        /// </summary>
        public static GameObject CreateInfo(UIEventListener.VoidDelegate closeFun, string text)
        {
            return CreateInfo(closeFun, text, UIWidget.Pivot.Center);
        }

        /// <summary>
        /// 关闭后有回调，可以设置锚点
        /// </summary>
        /// <param name="pivot">锚点</param>
        public static GameObject CreateInfo(UIEventListener.VoidDelegate closeFun, string text, UIWidget.Pivot pivot)
        {
            // The pivot is applied after InitText, so it changes the alignment of text that is
            // already set.
            ConfirmDlg dlg = Create();
            dlg.InitText(text);
            dlg.InitInfo(closeFun);
            dlg.content_.pivot = pivot;
            return dlg.gameObject;
        }

        // GM UI需求 -取消按钮
        public static GameObject CreateConfirmWithCanelBtn(UIEventListener.VoidDelegate confirmFun, UIEventListener.VoidDelegate closeFun, string text)
        {
            ConfirmDlg dlg = Create();
            dlg.InitText(text);
            dlg.InitConfirm(confirmFun, closeFun);
            // The grid repositions on its next update, so the layout includes the newly shown
            // cancel button.
            dlg.closeBtn.gameObject.SetActive(true);
            dlg.dlgGrid.repositionNow = true;
            return dlg.gameObject;
        }

        // close方法为空了就传null
        public static GameObject CreateConfirm(UIEventListener.VoidDelegate confirmFun, UIEventListener.VoidDelegate closeFun, string text)
        {
            ConfirmDlg dlg = Create();
            dlg.InitText(text);
            dlg.InitConfirm(confirmFun, closeFun);
            return dlg.gameObject;
        }

        /// <summary>
        /// 确定方法，没有背景关闭窗口按钮
        /// </summary>
        public static GameObject CreateConfirmWithoutClose(UIEventListener.VoidDelegate confirmFun, string text)
        {
            ConfirmDlg dlg = Create();
            dlg.InitText(text);
            // With closeFun null, the confirm button still runs confirmFun. Hiding closeBG removes
            // the background tap, which would otherwise close the dialog without any callback.
            dlg.InitConfirm(confirmFun, null);
            dlg.closeBG.SetActive(false);
            return dlg.gameObject;
        }

        /// <summary>
        /// Stores closeFun in both callback slots, so in an info dialog the confirm and close paths
        /// both call it. Example: with CreateInfo(cb, "x"), tapping confirm runs cb through the
        /// first branch of OnCloseDlg, and tapping the background runs cb through the second.
        /// </summary>
        private void InitInfo(UIEventListener.VoidDelegate closeFun)
        {
            closeFun_ = closeFun;
            confirmFun_ = closeFun;
            UIEventListener.Get(confirmBtn_).onClick = OnCloseDlg;
            UIEventListener.Get(closeBG).onClick = OnCloseDlg;
            UIEventListener.Get(closeBtn.gameObject).onClick = OnCloseDlg;
            title_.Refresh();
            // Overwrites the confirm label with close text; InitConfirm refreshes the text pair
            // after this.
            confirm_.label.text = LanguageManager.GetInstance().GetText("dialog_button_close");
            closeBtnLabel.text = LanguageManager.GetInstance().GetText("tips_btn_canel");
        }

        private void InitConfirm(UIEventListener.VoidDelegate confirmFun, UIEventListener.VoidDelegate closeFun)
        {
            // InitInfo runs first to set listeners and labels. Then confirmFun_ replaces the copy
            // of closeFun that InitInfo stored.
            InitInfo(closeFun);
            confirmFun_ = confirmFun;
            confirm_.Refresh();
            UIEventListener.Get(confirmBtn_).onClick = OnCloseDlg;
        }

        /// <summary>
        /// content_主体文字
        /// </summary>
        private void InitText(string text)
        {
            content_.gameObject.SetActive(true);
            content_.text = text;
        }

        /// <summary>
        /// Example: for CreateConfirm(ok, null, text), tapping confirm calls ok. Tapping the
        /// background finds confirmFun_ set but go is not confirmBtn_, and closeFun_ is null, so no
        /// callback runs. In every case the dialog ends afterwards.
        /// </summary>
        private void OnCloseDlg(GameObject go)
        {
            if (confirmFun_ != null && go == confirmBtn_)
            {
                confirmFun_(go);
            }
            else if (closeFun_ != null)
            {
                closeFun_(go);
            }
            
            // Runs on every close after any callback, whichever button was pressed.
            SocketManager.GetInstance().BacktoNormalLogin(null);
            GetComponent<UIComponent>().End();
        }
    }
}
