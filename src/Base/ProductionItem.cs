/*
 * One selectable resource in the production carousel. Create instantiates it, and Refresh loads
 * the resource config, sets the icon and shows a lock sprite while the player level is below the
 * config's open level. The panel reads ResConfig from the item when it is centered, and subscribes
 * to onDragStart to hide the centered details.
 */
using UnityEngine;

namespace Base
{
    public class ProductionItem : LMonoBehaviour
    {
        private const string GUI_PATH = "ProductionItem";

        public EventNotificationCenter.Callback onDragStart;

        public ResourcesConfig ResConfig { get; private set; }

        private UISprite resSpr;
        private UISprite lockSpr;

        public ProductionItem(LSharpBehavior behavior)
            : base(behavior)
        {
            resSpr = behavior.GetComponent<UISprite>();
            lockSpr = behavior.GetSprite("LockSpr");
            UIEventListener.Get(gameObject).onDragStart = OnDragStart;
        }

        static public ProductionItem Create(GameObject parent, int resId)
        {
            GameObject child = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            UIHelper.ResetTransform(child, parent);
            ProductionItem item = child.GetLSharp<ProductionItem>();
            item.Refresh(resId);
            return item;
        }

        public void Refresh(int resId)
        {
            ResConfig = ResourcesManager.Instance.GetResourcesConfigById(resId);
            // Locked only when OpenLevel is above the current level; an equal level counts as
            // open.
            lockSpr.enabled = ResConfig.OpenLevel > PlayerLevelManager.Instance.currentLevel;
            resSpr.spriteName = GlobalFormat.KnapsackItemFormat(resId);
            resSpr.MakePixelPerfect();
        }

        /// <summary>
        /// CurveHelper passes in a value that is compared with half the sprite height: below it the
        /// icon is drawn white, at or above it gray.
        /// </summary>
        public void UpdateAlpha(float alpha)
        {
            if (alpha < resSpr.height * 0.5f)
            {
                resSpr.color = ColorType.WhiteNormal.ColorFactory();
            }
            else
            {
                resSpr.color = ColorType.Gray.ColorFactory();
            }
        }

        private void OnDragStart(GameObject go)
        {
            if (onDragStart != null)
            {
                onDragStart();
            }
        }
    }
}
