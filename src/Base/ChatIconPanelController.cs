/*
 * A pop-up grid of icons the user can insert into chat: emoji sprites gathered from the atlas, and
 * tradeable resources that the player's level has unlocked. Init stores the click and hide
 * callbacks, rebuilds the resource list and opens one tab. The virtual grid then calls
 * OnInitializeIconItem for each visible cell, which reads the list of the current tab. Clicking a
 * cell hands the last underscore-separated part of its sprite name to the caller. After
 * construction, showing and hiding go through Toggle, which also shifts a sibling's parent by
 * TOTAL_HEIGHT.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Base
{
    public class ChatIconPanelController : LMonoBehaviour
    {
        private const string GUI_PATH = "ChatIconPanel";
        private const string EMOJI_ICON_HEAD = "emoji_";
        private const float TOTAL_HEIGHT = 360f;

        UIButton emojiBtn;
        UIButton resBtn;

        UIGridEx iconGrid;
        UIButton maskBtn;

        GameObject squeezeBro;
        public ChatType CurChatType { get; private set; }

        SystemDelegate.StringDelegate OnItemClick;

        ChatIconType curIconType;

        List<string> emojiNameList = new List<string>();
        List<string> resNameList = new List<string>();

        public ChatIconPanelController(LSharpBehavior lsb)
            : base(lsb)
        {
            emojiBtn = mBehavior.GetBtn("EmojiBtn");
            resBtn = mBehavior.GetBtn("ResBtn");
            iconGrid = mBehavior.GetCtrl("IconGrid").GetComponent<UIGridEx>();
            iconGrid.onInitializeItem = OnInitializeIconItem;
            maskBtn = mBehavior.GetBtn("Mask");
            // Emoji names are collected once, from the atlas of the EmojiBtnIcon sprite, keeping
            // every sprite whose name starts with emoji_.
            UIAtlas atlas = mBehavior.GetSprite("EmojiBtnIcon").atlas;
            foreach (UISpriteData spriteData in atlas.spriteList)
            {
                if (spriteData.name.StartsWith(EMOJI_ICON_HEAD))
                {
                    emojiNameList.Add(spriteData.name);
                }
            }

            EventDelegate.Add(maskBtn.onClick, Toggle);
            EventDelegate.Add(emojiBtn.onClick, OnEmojiBtnClick);
            EventDelegate.Add(resBtn.onClick, OnResBtnClick);
            // The panel starts hidden; Toggle or SetActive shows it.
            this.gameObject.SetActive(false);
        }

        public static ChatIconPanelController Create(GameObject bro, SystemDelegate.StringDelegate onClick, ChatType type, SystemDelegate.VoidDelegate onHide = null)
        {
            GameObject obj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            // Create parents the panel next to bro. Init does the same again because Init is also
            // called directly on an existing panel.
            UIHelper.ResetTransform(obj, bro.transform.parent.gameObject, true);
            ChatIconPanelController ctr = LSharpHelper.GetLSharp<ChatIconPanelController>(obj);
            ctr.Init(bro, onClick, type, onHide);
            return ctr;
        }

        public void Init(GameObject bro, SystemDelegate.StringDelegate onClick, ChatType type, SystemDelegate.VoidDelegate onHide)
        {
            OnItemClick = onClick;
            CurChatType = type;
            OnHide = onHide;
            RefreshresList();
            // Business chat hides both tab buttons and goes straight to the resource tab; other
            // chat types show both tabs and open the emoji tab.
            if (type == ChatType.Business)
            {
                resBtn.gameObject.SetActive(false);
                emojiBtn.gameObject.SetActive(false);
                EventDelegate.Execute(resBtn.onClick);
            }
            else
            {
                resBtn.gameObject.SetActive(true);
                emojiBtn.gameObject.SetActive(true);
                EventDelegate.Execute(emojiBtn.onClick);
            }
            UIHelper.ResetTransform(gameObject, bro.transform.parent.gameObject, true);
            UIPanel parent = bro.GetComponentInParent<UIPanel>().GetComponent<UIPanel>();
            if (parent != null && iconGrid.scrollView.panel != null)
            {
                // The grid's scroll panel is set six depth steps and five sorting orders above
                // bro's panel so that it draws on top of it.
                iconGrid.scrollView.panel.depth = parent.depth + 6;
                iconGrid.scrollView.panel.sortingOrder = parent.sortingOrder + 5;
            }
            squeezeBro = bro;
        }

        private void SetBro(GameObject obj, bool release)
        {
            // With release set, the parent of obj is lowered by TOTAL_HEIGHT (360); otherwise it
            // is raised by the same amount. A show followed by a hide therefore returns it to
            // where it started.
            if (release && obj != null)
            {
                obj.transform.parent.localPosition -= new Vector3(0, TOTAL_HEIGHT, 0);
            }
            else
            {
                obj.transform.parent.localPosition += new Vector3(0, TOTAL_HEIGHT, 0);
            }
        }

        public void RefreshresList()
        {
            resNameList.Clear();

            // Only resources marked for sale whose OpenLevel the player has reached are listed,
            // taken from warehouses 8000 and 8001 in that order.
            foreach (ResourcesConfig sConfig in ResourcesManager.Instance.GetResourcesByWarehouse(8000))
            {
                if (!sConfig.IsCanSale || PlayerLevelManager.Instance.GetCurrentLevel() < sConfig.OpenLevel)
                {
                    continue;
                }
                resNameList.Add(GlobalFormat.KnapsackItemFormat(sConfig.Id));
            }
            foreach (ResourcesConfig sConfig in ResourcesManager.Instance.GetResourcesByWarehouse(8001))
            {
                if (!sConfig.IsCanSale || PlayerLevelManager.Instance.GetCurrentLevel() < sConfig.OpenLevel)
                {
                    continue;
                }
                resNameList.Add(GlobalFormat.KnapsackItemFormat(sConfig.Id));
            }
        }

        private void OnInitializeIconItem(GameObject obj, int index)
        {
            ChatIconItem item = LSharpHelper.GetLSharp<ChatIconItem>(obj);
            // index is the cell position in the grid, used directly as an index into the list of
            // the tab opened last.
            if (curIconType == ChatIconType.Emoji)
            {

                item.Set(this, emojiNameList[index]);
            }

            else
            {
                item.Set(this, resNameList[index]);
            }
        }

        private void OnEmojiBtnClick()
        {
            emojiBtn.GetComponent<UIToggle>().Set(true);
            curIconType = ChatIconType.Emoji;
            iconGrid.Resize(emojiNameList.Count);
        }

        private void OnResBtnClick()
        {
            resBtn.GetComponent<UIToggle>().Set(true);
            curIconType = ChatIconType.Resource;
            iconGrid.Resize(resNameList.Count);
            if (CurChatType == ChatType.Business)
            {
                // In Business chat the first resource is selected automatically by running its
                // button's click handlers.
                EventDelegate.Execute(iconGrid.GetItem(0).GetComponent<UIButton>().onClick);
            }
        }

        SystemDelegate.VoidDelegate OnHide;
        public void Toggle()
        {
            gameObject.SetActive(!gameObject.activeInHierarchy);
            // This runs after the flip, so release is true exactly when the panel has just been
            // hidden.
            SetBro(squeezeBro, !gameObject.activeInHierarchy);
            if (gameObject.activeInHierarchy == false && OnHide != null)
            {
                OnHide();
            }
        }

        public void OnIconItemClick(string spriteName)
        {
            if (OnItemClick != null)
            {
                string[] strArr = spriteName.Split('_');
                // For example, a sprite named emoji_12 passes 12, and a name with no underscore is
                // passed whole.
                OnItemClick(strArr[strArr.Length - 1]);
            }
        }

        public void SetActive(bool active)
        {
            // Toggle runs only on a real change, so the sibling shift is never applied twice in
            // the same direction.
            if (gameObject.activeInHierarchy != active)
            {
                Toggle();
            }
        }
    }
}
