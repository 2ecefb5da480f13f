/*
 * Overlays a rarity effect on an item icon. Create loads the "Item_Effect" asset beside the icon,
 * scales it to the icon width and attaches this controller. The constructor indexes every child by
 * name and hides it. ShowEffect then activates only the child whose name matches the item's
 * rarity, falling back to "0".
 */
using Base;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Basic
{
    public class KnapsackItemEffect : LMonoBehaviour
    {
        private const string GUI_PATH = "Item_Effect";

        private const int RESOURCE_WIDTH = 80;
        private Dictionary<string, GameObject> effects = new Dictionary<string, GameObject>();

        public KnapsackItemEffect(LSharpBehavior behavior) : base(behavior)
        {
            // Child names must be unique, because Dictionary.Add throws on a duplicate key.
            for (int i = 0; i < behavior.transform.childCount; i++)
            {
                Transform t = behavior.transform.GetChild(i);
                effects.Add(t.name, t.gameObject);
                t.gameObject.SetActive(false);
            }
        }

        public static KnapsackItemEffect Create(UISprite iconSpr)
        {
            GameObject go = AssetBundleLoad.Instance.CreateGameObject(GUI_PATH);
            go.transform.parent = iconSpr.transform.parent;
            // Scales relative to an 80-pixel icon; for example, a 120-wide icon gives a scale of
            // 1.5.
            float knapScale = (float)iconSpr.width / RESOURCE_WIDTH;
            go.transform.localScale = new Vector3(knapScale, knapScale);
            // 用这种方式替换，因为set parent不起作用
            go.transform.position = iconSpr.transform.position;
            go.transform.localEulerAngles = Vector3.zero;
            LSharpBehavior lsharp = LSharpHelper.AddLSharp<LSharpBehavior>(go, "KnapsackItemEffect", false);
            KnapsackItemEffect controller = (KnapsackItemEffect)lsharp.GetController();
            controller.Init(iconSpr);
            return controller;
        }

        public void Init(UISprite iconSpr)
        {
            // Offsets every sprite depth, including those on inactive children, by the icon's
            // depth, so the effect keeps its internal order and draws relative to the icon.
            // Example: a child at depth 2 on an icon at depth 10 ends up at 12.
            foreach (var sp in gameObject.GetComponentsInChildren<UIBasicSprite>(true))
            {
                sp.depth = sp.depth + iconSpr.depth;
            }
        }

        public void ShowEffect(int id)
        {
            SetActive(true);
            string key = "0";
            // Special items and items without config use key "0".
            if (!ResourcesManager.specialItem.Contains(id))
            {
                ResourcesConfig cfg = ResourcesManager.Instance.GetResourcesConfigById(id);
                if (cfg != null)
                {
                    key = cfg.Rarity.ToString();
                }
            }
            // Hides every other child, so at most one effect is visible.
            foreach (string k in effects.Keys)
            {
                effects[k].SetActive(k.Equals(key));
            }
        }

        public void SetActive(bool state)
        {
            gameObject.SetActive(state);
        }
    }
}
