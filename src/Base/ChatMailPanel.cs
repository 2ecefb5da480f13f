/*
 * Shows one mail in detail: ShowMail clears the mail's new flag, so its list row drops the mark on
 * the next list refresh, then passes the mail to the MailInfoController found in the constructor.
 */
using UnityEngine;

namespace Base
{
    public class ChatMailPanel : LMonoBehaviour
    {
        private MailInfoController MailInfoCtr;
        public ChatMailPanel(LSharpBehavior lsb) : base(lsb) 
        {
            MailInfoCtr = LSharpHelper.GetLSharp<MailInfoController>(mBehavior.GetCtrl("MailInfoPanel"));
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void ShowMail(MailInfo info)
        {
            info.IsNew = false;
            MailInfoCtr.Refresh(info);
        }
    }
}
