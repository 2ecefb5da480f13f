/*
 * Toggle button for one resource type. Refresh stores the type and sets the normal and selected
 * sprites for it. When the toggle turns on, onChange is called with that type. Create loads the
 * prefab, parents it and refreshes it, while PutawayPanelController clones a template and calls
 * Refresh itself.
 */
using UnityEngine;

namespace Base
{
    public class ResBtnItem : LMonoBehaviour
    {
        private const string GUI_PATH = "ResBtnItem";

        public EventNotificationCenter.Callback<int> onChange;

        private UIToggle toggle;
        private int resType;
        private UISprite normalResSpr;
        private UISprite selectResSpr;

        public ResBtnItem(LSharpBehavior behavior) : base(behavior)
        {
            toggle = mBehavior.GetComponent<UIToggle>();
            normalResSpr = mBehavior.GetSprite("ResBtn_Normal_Spr");
            selectResSpr = mBehavior.GetSprite("ResBtn_Selected_Spr");
            EventDelegate.Add(toggle.onChange, OnChange);
        }

        public static ResBtnItem Create(GameObject parent, int type)
        {
            GameObject obj = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            obj.ResetTransform(parent, true);
            ResBtnItem item = obj.GetLSharp<ResBtnItem>();
            item.Refresh(type);
            return item;
        }

        public void Refresh(int type)
        {
            resType = type;
            normalResSpr.spriteName = GlobalFormat.ResourcesTypeFormat(resType, false);
            selectResSpr.spriteName = GlobalFormat.ResourcesTypeFormat(resType, true);
            normalResSpr.MakePixelPerfect();
            selectResSpr.MakePixelPerfect();
        }

        void OnChange()
        {
            // The toggle's change event fires when it turns off as well, so only turning on is
            // passed on.
            if (toggle.value)
            {
                if (onChange != null)
                {
                    onChange(resType);
                }
            }
        }
    }
}
