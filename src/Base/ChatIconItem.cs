/*
 * One cell in the chat icon grid; it shows a sprite and reports clicks to the
 * ChatIconPanelController that owns it.
 */
using UnityEngine;

namespace Base
{
    public class ChatIconItem : LMonoBehaviour
    {
        UISprite iconSpr;
        UIButton btn;
        UISprite selectedSpr;

        private ChatIconPanelController parent;

        public ChatIconItem(LSharpBehavior lsb) : base(lsb)
        {
            iconSpr = mBehavior.GetSprite("IconSpr");
            btn = mBehavior.GetComponent<UIButton>();
            selectedSpr = mBehavior.GetSprite("SelectedSpr");
            EventDelegate.Add(btn.onClick, OnItemClick);
        }

        public void Set(ChatIconPanelController parent, string spriteName)
        {
            this.parent = parent;
            iconSpr.spriteName = spriteName;
            // The selection marker is enabled only when the owning panel was opened for Business
            // chat.
            selectedSpr.enabled = parent.CurChatType == ChatType.Business;
        }

        private void OnItemClick()
        {
            // The parent is notified first, and only then is this cell's toggle switched on.
            parent.OnIconItemClick(iconSpr.spriteName);
            this.GetComponent<UIToggle>().Set(true);
        }

    }
}
