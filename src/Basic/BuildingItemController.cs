/*
 * Displays a building entry as an icon, an optional name and a count for one building type.
 * Refresh stores the type and redraws each part the item has. If the item has a BoxCollider,
 * pressing it shows the building detail popup, and releasing it or dragging over it hides the
 * popup.
 */
using Base;
using System;
using UnityEngine;

namespace Basic
{
    public class BuildingItemController : LMonoBehaviour
    {
        public UILabel nameTxt
        {
            get;
            protected set;
        }

        public UILabel numTxt
        {
            get;
            protected set;
        }

        public UISprite iconSpr
        {
            get;
            protected set;
        }

        public int BuildType
        {
            get;
            protected set;
        }

        public BuildingItemController(LSharpBehavior behavior)
            : base(behavior)
        {
            iconSpr = mBehavior.GetSprite("Icon");

            // The name label is optional; RefreshName skips it when it is absent.
            if (mBehavior.Contains("NameLabel"))
            {
                nameTxt = mBehavior.GetLabel("NameLabel");
            }
            numTxt = mBehavior.GetLabel("NumLabel");
            // Press handlers are attached only when there is a BoxCollider, so items without one
            // never open the detail popup.
            if (GetComponent<BoxCollider>())
            {
                UIEventListener.Get(this.gameObject).onPress += OnIconPress;
                // Dragging over the item counts as a release, which hides the popup.
                UIEventListener.Get(this.gameObject).onDragOver += (go) =>
                {
                    OnIconPress(go, false);
                };
            }
        }

        #region draw
        public void Refresh(KnapsackItem item)
        {
            Refresh(item.GetItemType(), item.GetNum());
        }

        public void Refresh(int type, int num)
        {
            BuildType = type;

            RefreshName();
            RefreshIcon();
            RefreshNum(num.ToString());
        }

        private void RefreshName()
        {
            if (nameTxt != null)
            {
                // The text key comes from GlobalFormat's building format for the stored type.
                nameTxt.text = LanguageManager.GetInstance().GetText(GlobalFormat.BuildingTypeFormat(BuildType));
            }
        }

        private void RefreshIcon()
        {
            if (iconSpr != null)
            {
                // The sprite name is the building type number itself; for example, type 12 uses
                // sprite "12".
                iconSpr.spriteName = BuildType.ToString();
                UIHelper.AdaptiveSprite(iconSpr);
            }
        }

        private void RefreshNum(string str)
        {
            if (numTxt != null)
            {
                numTxt.text = str;
            }
        }
        #endregion

        // 详情
        private void OnIconPress(GameObject obj, bool status)
        {
            // status is true on press and false on release.
            if (status)
            {
                ItemDetailController.ShowBuildDetail(this.gameObject, BuildType);
            }
            else
            {
                ItemDetailController.Hide();
            }
        }
    }
}
