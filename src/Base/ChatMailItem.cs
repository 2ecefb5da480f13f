/*
 * Renders one mail row. Refresh fills the name with the time left until expiry, the shortened
 * content and the new-mail mark, and resizes the reward grid; the grid fills its cells through
 * OnInitializeItem from the stored mail's rewards. One button opens the detail view through
 * ChatMailChanel.Instance. The other requests the reward, and on success the reward is processed,
 * the mail is deleted from ChatManager and the list is rebuilt.
 */
using System;
using UnityEngine;

namespace Base
{
    public class ChatMailItem:LMonoBehaviour
    {
        private UILabel nameLabel;
        private UILabel contentLabel;
        private UILabel showBtnlabel;
        private UILabel getBtnlabel;
        private GameObject hit;
        private MailInfo mailInfo;
        UIGridEx resGrid;
        private UIButton GetRewardBtn;
        private UIPanel resList;
        public ChatMailItem(LSharpBehavior lsb):base(lsb)
        {
            nameLabel = mBehavior.GetLabel("Name");
            UIHelper.SetDarkGreenLabel(nameLabel);
            contentLabel = mBehavior.GetLabel("Content");
            UIHelper.SetBrownLabel(contentLabel);
            hit = mBehavior.GetCtrl("Hit");
            resGrid = mBehavior.GetChildComponent<UIGridEx>("ResGrid");
            resList = mBehavior.GetPanel("ResItemList");

            resGrid.onInitializeItem = OnInitializeItem;
            EventDelegate.Add(mBehavior.GetBtn("showBtn").onClick, OnMailBtnClick);
            showBtnlabel = mBehavior.GetLabel("showBtn_label");
            showBtnlabel.text = LanguageTool.GetText("mail_detail");
            UIHelper.SetGreenBtnLabel(showBtnlabel);

            getBtnlabel = mBehavior.GetLabel("getBtn_label");
            getBtnlabel.text = LanguageTool.GetText("shop_get_reward");
            UIHelper.SetYellowBtnLabel(getBtnlabel);
            GetRewardBtn = mBehavior.GetBtn("getBtn");
            EventDelegate.Add(GetRewardBtn.onClick, OnGetRewardClick);

        }

        public void Refresh(MailInfo info)
        {
            mailInfo = info;
            // needTime is the time remaining until EndTime; it is negative once that time has
            // passed.
            long needTime = TimeHelper.ConvertToLong(info.EndTime) - GameManager.GetInstance().GetCurrentTime();
            nameLabel.text = info.Name + " [ " + Timer.GetDescByTime(TimeHelper.ConvertToLong(info.EndTime), needTime,true,true) + " ] ";
            // Content longer than 40 characters is cut by CutByteString at 40 and gets "..."; both
            // branches remove the literal sequence of two backslashes followed by n.
            if (info.Content.Length > 40)
            {
                contentLabel.text = ChatInfoController.CutByteString(info.Content, 40) + "...";
                contentLabel.text = contentLabel.text.Replace(@"\\n", "");
            }
            else
            {
                contentLabel.text = info.Content.Replace(@"\\n", "");
            }
            
            hit.SetActive(info.IsNew);
            // Resize triggers OnInitializeItem for the reward cells, which reads mailInfo, so
            // mailInfo must be assigned first, as it is at the top.
            resGrid.Resize(mailInfo.rewardList.Count);
            // Re-enables the claim button, which a previous claim on this reused row may have
            // disabled.
            GetRewardBtn.enabled = true;
        }

        private void OnInitializeItem(GameObject obj, int index)
        {
            LSharpHelper.GetLSharp<MailItemController>(obj).Refresh(mailInfo.rewardList[index]);
        }

        private void OnMailBtnClick()
        {
            ChatMailChanel.Instance.ShowMainInfo(mailInfo);
        }

        private void OnGetRewardClick()
        {
            GiftManager.Instance.GetRewardCommand(mailInfo.Id, mailInfo.normalreward, OnSuccessHandle);
            // The button stays disabled while the request is pending, so further clicks send
            // nothing.
            GetRewardBtn.enabled = false;
        }


        /// <summary>
        /// Processes the reward currency first, then deletes the mail and redraws the list without
        /// it.
        /// </summary>
        private void OnSuccessHandle(JsonValue json)
        {
            RewardInfo info =RuleInfo<RewardInfo>.Create(json);
            RewardManager.Instance.ProcessCurrency(info, null, resList.transform);
            ChatManager.Instance.DelMail(mailInfo);
            ChatMailChanel.Instance.ShowMailList();

        }
    }
}
