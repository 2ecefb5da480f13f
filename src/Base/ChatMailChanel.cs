/*
 * Switches the mail channel between the list view and the single-mail view and sets the chat
 * window title for each. A static Instance is set in the constructor and cleared on destroy so
 * mail rows can reach it. The channel also subscribes to ChatManager's new-mail event: it lights
 * the mail notify mark while the mail panel is not visible and refreshes the list only while the
 * list is shown.
 */
using UnityEngine;

namespace Base
{
    /// <summary>
    /// mail 频道
    /// </summary>
    public class ChatMailChanel : LMonoBehaviour
    {
        public static ChatMailChanel Instance;

        private GameObject panel;
        private ChatMailPanel mailPanel;
        private ChatMailList ListPanel;

        public ChatMailChanel(LSharpBehavior lsb) : base(lsb) 
        {
            Instance = this;
            panel = mBehavior.GetCtrl("Mail");
            mailPanel = LSharpHelper.GetLSharp<ChatMailPanel>(mBehavior.GetCtrl("PC_MailPanel"));
            ListPanel = LSharpHelper.GetLSharp<ChatMailList>(mBehavior.GetCtrl("PC_MailListPanel"));
            ChatManager.Instance.MailNotifyInEvent += OnNewMailIn;
        }

        public override void OnDestroy()
        {
            Instance = null;
            base.OnDestroy();
            // Removing the handler stops ChatManager from calling OnNewMailIn on a destroyed
            // channel.
            ChatManager.Instance.MailNotifyInEvent -= OnNewMailIn;
        }

        public void ShowMailList()
        {
            ListPanel.Refresh();
            ListPanel.gameObject.SetActive(true);
            mailPanel.gameObject.SetActive(false);
            // The list view passes false and no callback to SetTitle, while the detail view below
            // passes true and ShowMailList.
            ChatController.Instance.SetTitle(LanguageManager.GetInstance().GetText("mail_title"), false);
        }

        public void ShowMainInfo(MailInfo info)
        {
            ListPanel.gameObject.SetActive(false);
            mailPanel.gameObject.SetActive(true);
            mailPanel.ShowMail(info);

            ChatController.Instance.SetTitle(LanguageManager.GetInstance().GetText("mail_title"),true,ShowMailList);
        }

        /// <summary>
        /// 新邮件到来刷新界面
        /// </summary>
        private void OnNewMailIn()
        {
            if (!panel.activeInHierarchy)
            {
                ChatController.Instance.SetMailNotify(true);
            }
            // A hidden list is not refreshed here; ShowMailList refreshes it before showing it.
            if (ListPanel.gameObject.activeSelf)
            {
                ListPanel.Refresh();
            }
        }

    }
}
