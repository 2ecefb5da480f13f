/*
 * Fills one chat bubble from a ChatInfo. The constructor looks up the labels, sprites and icon
 * controller once and records the background's default sprite and height margin. Refresh then
 * shows the entry and takes name, icon and level from either the local player or the message. It
 * restyles system messages, grows the background to fit the text, and sets the day and
 * relative-time labels. The icon click handler reads the info stored by the last Refresh, so
 * Refresh must run before any click.
 */
namespace Base
{
    /// <summary>
    /// 聊天内容框
    /// </summary>
    public class ChatItem : LMonoBehaviour
    {
        private  PlayerIconController iconCtr;
        private UILabel nameLabel;
        private UILabel dayTimeLabel;
        private UILabel levelLabel;
        private UILabel timeLabel;
        private  UIMixLabel contentMixLabel;
        private UISprite levelSpr;
        private UISprite bgSpr;
        /// <summary>
        /// 背景框比内容多出的高度
        /// </summary>
        private int bgOffset;

        private string defaultBgSpriteName;

        private UIButton iconBtn;

        private ChatInfo mCurrentInfo; 

        public ChatItem(LSharpBehavior behavior)
            : base(behavior)
        {
            iconCtr = LSharpHelper.GetLSharp<PlayerIconController>(mBehavior.GetCtrl("IconCtr"));
            nameLabel = mBehavior.GetLabel("NameLabel");
            dayTimeLabel = mBehavior.GetLabel("DayTimeLabel");
            timeLabel = mBehavior.GetLabel("TimeLabel");
            UIHelper.SetBrownLabel(timeLabel);
            levelSpr = mBehavior.GetSprite("Icon_FG_R");
            levelLabel = mBehavior.GetLabel("Icon_Level");
            contentMixLabel = mBehavior.GetCtrl("ContentMixLabel").GetComponent<UIMixLabel>();
            bgSpr = mBehavior.GetSprite("ContentMixLabel_BG");
            defaultBgSpriteName = bgSpr.spriteName;
            // The cast to int drops any fractional part of the scaled height.
            bgOffset =(int)(bgSpr.height - contentMixLabel.BaseSprite.height * contentMixLabel.BaseSprite.transform.localScale.x);

            iconBtn = mBehavior.GetBtn("IconCtr");
            // The button is optional; without it the icon does nothing when clicked.
            if (iconBtn != null)
            {
                EventDelegate.Add(iconBtn.onClick,OnIconBtnClick);
            }


        }

        public void Refresh(ChatInfo info,ChatType type, bool showDayTime = false,ChatInfoType chatType = ChatInfoType.normal)
        {
            mCurrentInfo = info;
            gameObject.SetActive(true);
            // Only normal entries set the name color here; other types keep whatever color the
            // label already has.
            if (chatType == ChatInfoType.normal)
            {
                UIHelper.SetDarkGreenLabel(nameLabel);
            }
            string name = string.Empty;
            contentMixLabel.SetType(chatType);
            // Messages sent by the local player take name, icon and level from the player profile
            // and level manager instead of from the info.
            if (info.IsSend)
            {
                iconCtr.Set(PlayerInfo.GetInstance().GetGpId(), PlayerInfo.GetInstance().GetIcon());
                name = PlayerInfo.GetInstance().GetName();
                levelLabel.text = PlayerLevelManager.Instance.currentLevel.ToString();
            }
            else
            {
                iconCtr.Set(info.GpId, info.Icon);
                name = info.Name;
                levelLabel.text = info.Level.ToString();
            }
            //超过限定长度截取电议
            if (name.Length > 20)
            {
                name = ChatInfoController.CutByteString(name, 20) + "...";
            }
            nameLabel.text = name;
            // Tip entries never take the system look; a system message hides the level badge and
            // replaces the content type and background sprite set above.
            if (info.IsSystem() && chatType != ChatInfoType.tips)
            {
                UIHelper.SetRedBrown(nameLabel);
                levelSpr.gameObject.SetActive(false);
                levelLabel.gameObject.SetActive(false);
                contentMixLabel.SetType(ChatInfoType.system); 
                bgSpr.spriteName = "chat_system";
            }
            else
            {
                levelSpr.gameObject.SetActive(true);
                levelLabel.gameObject.SetActive(true);
                // The default sprite is restored because the same item can have shown a system
                // message earlier.
                bgSpr.spriteName = defaultBgSpriteName;
            }
            contentMixLabel.Text = info.Message;

            // Height is only ever raised here, to text height plus bgOffset, when that sum exceeds
            // the current height; it is never lowered.
            if (bgOffset + contentMixLabel.GetTotalHeight() > bgSpr.height)
            {
                bgSpr.height = bgOffset + contentMixLabel.GetTotalHeight();
            }
            dayTimeLabel.enabled = false;
            // The day label appears only in one-on-one chats and only when the caller asks, using
            // the localized short date format.
            if (showDayTime && type == ChatType.OneOne)
            {
                dayTimeLabel.enabled = true;   
                dayTimeLabel.text =  Timer.DateTimeFormat(info.Time,LanguageTool.GetText("short_date_format"));
            }

            // needTime is the time elapsed from the message timestamp to the current game time,
            // both in ConvertToLong units.
            long needTime = GameManager.GetInstance().GetCurrentTime() -TimeHelper.ConvertToLong(info.Time);
            timeLabel.text = Timer.GetDescByTime(TimeHelper.ConvertToLong(info.Time), needTime);

        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void OnIconBtnClick()
        {
            //自己或者系统信息，没有ICON 下拉列表
            if (mCurrentInfo.IsSend|| mCurrentInfo.IsSystem())
            {
                return;
            }
            ChatIconBtnController.Create(mCurrentInfo, iconBtn.transform.position);
        }
    }
}
