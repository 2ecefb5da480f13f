/*
 * Detail view for one mail. Refresh fills in the title and the unescaped body. If the mail carries
 * rewards, it sizes a reward grid whose slots are filled through OnInitializeItem. The claim
 * button sends the gift ID and reward through GiftManager and disables itself. On success the
 * returned rewards are applied, the mail is deleted from ChatManager, and the mail list is shown
 * again. A mail without rewards is deleted as soon as it is displayed.
 */
using UnityEngine;

namespace Base
{
    public class MailInfoController : LMonoBehaviour
    {
        #region Fields

        /// <summary>
        /// 标题
        /// </summary>
        private UILabel NameLabel;

        /// <summary>
        /// 内容
        /// </summary>
        private UILabel ContentLabel;

        /// <summary>
        /// 奖励GO
        /// </summary>
        private GameObject Reward;

        /// <summary>
        /// 奖励滚动区域
        /// </summary>
        private UIGridEx resGrid;

        /// <summary>
        /// 领取奖励按钮
        /// </summary>
        private UIButton GetRewardBtn;

        private UIPanel resList;
        /// <summary>
        /// Mail last passed to Refresh. The grid callback and the claim handlers read it, so
        /// Refresh must come first.
        /// </summary>
        private MailInfo mCurrentInfo;
        private UIButton RewardBtn;
        private int bgoffset;

        #endregion Fields
        #region Constructors

        public MailInfoController(LSharpBehavior behavior) : base(behavior)
        {
            NameLabel = mBehavior.GetLabel("NameLabel");
            UIHelper.SetDarkGreenLabel(NameLabel);
            ContentLabel = mBehavior.GetLabel("Content");
            UIHelper.SetBrownLabel(ContentLabel);
            resGrid = mBehavior.GetChildComponent<UIGridEx>("ResGrid");
            resList = mBehavior.GetPanel("ResList");
            // The grid calls back once per slot, passing the slot object and its index into the
            // reward list.
            resGrid.onInitializeItem = OnInitializeItem;
            mBehavior.GetTextPair("GetRewardBtnlabel").Replace("active_get");
            UIHelper.SetYellowBtnLabel(mBehavior.GetLabel("GetRewardBtnlabel"));

            Reward = mBehavior.GetCtrl("Reward");
            RewardBtn = mBehavior.GetBtn("GetRewardBtn");
            EventDelegate.Add(RewardBtn.onClick, OnGetRewardClick);
        }

        #endregion Constructors

        #region Methods

        public void Refresh(MailInfo info)
        {
            mCurrentInfo = info;
            NameLabel.text = info.Name;
            // Content is stored with JavaScript-style escapes, which are undone before display.
            string content = JsonUtility.UnEscapeJavascriptString(info.Content);
            ContentLabel.text = content;
            if (info.rewardList.Count != 0)
            {
                Reward.SetActive(true);
                // Sets the slot count to the reward count; three rewards give three slots with
                // indices 0 to 2.
                resGrid.Resize(info.rewardList.Count, true, false);
                // Re-enabled for each mail shown, because claiming disables it.
                RewardBtn.enabled = true;
            }
            else
            {
                Reward.SetActive(false);
                // A mail with nothing to claim is removed from the manager immediately.
                ChatManager.Instance.DelMail(mCurrentInfo);
            }
        }


        /// <summary>
        /// 生成item
        /// </summary>
        private void OnInitializeItem(GameObject obj, int index)
        {
            LSharpHelper.GetLSharp<MailItemController>(obj).Refresh(mCurrentInfo.rewardList[index]);
        }
        //领取奖励
        private void OnGetRewardClick()
        {   
            GiftManager.Instance.GetRewardCommand(mCurrentInfo.Id,mCurrentInfo.normalreward, OnSuccessHandle);
            // Disabled right after sending, so a second tap cannot send another claim while the
            // first is pending.
            RewardBtn.enabled = false;
        }
        private void OnSuccessHandle(JsonValue json)
        {
            RewardInfo mailreward = RewardInfo.Create(json);
            // Applies the returned rewards, passing the reward list panel's transform.
            RewardManager.Instance.ProcessCurrency(mailreward, null, resList.transform);
            ChatManager.Instance.DelMail(mCurrentInfo);
            ChatMailChanel.Instance.ShowMailList();
        }
        #endregion Methods
    }
}
