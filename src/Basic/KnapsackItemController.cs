/*
 * Shows an inventory item or a cost as an icon, a count, an optional name and a lock, with an
 * optional rarity effect. Refresh shows a plain count. RefreshCost colours the cost by whether the
 * player owns enough, and RefreshCost2 shows owned/cost. Both cost variants subscribe once to
 * KnapsackManager's changeNumEvent and store themselves in onChange, so an inventory change for
 * the same type redraws with the stored type and amount. The subscription is dropped on destroy,
 * on RefreshNull, or when the event arrives after the behavior is gone.
 */
using Base;
using System;
using UnityEngine;

namespace Basic
{
    public class KnapsackItemController : LMonoBehaviour
    {
        public UILabel nameTxt;
        public UILabel numTxt;
        public UISprite icon;
        public UISprite iconLock;
        private KnapsackItemEffect knapEffect;

        /// <summary>
        /// Optional string.Format pattern for the count. When it is empty, the plain number is
        /// shown, or "{0}/{1}" in RefreshCost2.
        /// </summary>
        public string format;
        /// <summary>
        /// The cost redraw method used last; OnChange calls it again with ResType and resNum.
        /// </summary>
        private Action<int, int> onChange;
        public int ResType;
        private int resNum;

        /// <summary>
        /// Colours handed to UIHelper when the player lacks a cost or has enough of it.
        /// </summary>
        public ColorType fullColor = ColorType.RedOutline;
        public ColorType normalColor = ColorType.RedOutline;

        /// <summary>
        /// Tracks the changeNumEvent subscription so it is added at most once and removed only
        /// after being added.
        /// </summary>
        private bool addListener;
        private ItemDetailController.ItemDetailType detailType;

        public KnapsackItemController(LSharpBehavior behavior) : base(behavior)
        {
            icon = mBehavior.GetSprite("Icon");
            numTxt = mBehavior.GetLabel("NumLabel");
            if (behavior.Contains("NameLabel"))
            {
                nameTxt = mBehavior.GetLabel("NameLabel");
            }

            if (behavior.Contains("Lock"))
            {
                iconLock = mBehavior.GetSprite("Lock");
            }

            if (GetComponent<BoxCollider>())
            {
                UIEventListener.Get(this.gameObject).onPress += OnIconPress;
                UIEventListener.Get(this.gameObject).onDragOver += (go) =>
                {
                    OnIconPress(go, false);
                };
            }
            // Detail popups use reward mode until SetDetailType changes it.
            SetDetailType(ItemDetailController.ItemDetailType.Reward);
        }

        public void SetDetailType(ItemDetailController.ItemDetailType itemDetailType)
        {
            this.detailType = itemDetailType;
        }

        public override void OnDestroy()
        {
            if (addListener)
            {
                RemoveListener();
            }
        }

        private void RemoveListener()
        {
            KnapsackManager.Instance.changeNumEvent -= OnChange;
            addListener = false;
        }

        public void RefreshNull()
        {
            // Clears the shown item. Setting ResType to 0 also makes OnIconPress ignore presses.
            this.ResType = this.resNum = 0;
            this.icon.spriteName = this.numTxt.text = string.Empty;
            ShowEffect(false);
            if (addListener)
            {
                RemoveListener();
            }
        }

        #region draw
        public void Refresh(KnapsackItem item, bool effect = false)
        {
            Refresh(item.GetItemType(), item.GetNum(), effect);
        }

        public void Refresh(int type, int num)
        {
            Refresh(type, num, false);
        }

        public void Refresh(int type, int num, bool effect)
        {
            Init(type, num, effect);
            numTxt.text = string.IsNullOrEmpty(format) ? num.ToString() : string.Format(format, num);
        }

        public void RefreshCost(KnapsackItem knapItem, bool effect = false)
        {
            RefreshCost(knapItem.GetItemType(), knapItem.GetNum(), effect);
        }

        public void RefreshCost(int type, int cost)
        {
            RefreshCost(type, cost, false);
        }

        public void RefreshCost(int type, int cost, bool effect)
        {
            Init(type, cost, effect);
            numTxt.text = string.IsNullOrEmpty(format) ? cost.ToString() : string.Format(format, cost);
            // Example: a cost of 100 with 150 owned uses normalColor; with 80 owned it uses
            // fullColor.
            if (KnapsackManager.Instance.GetItemNum(type) >= cost)
            {
                UIHelper.NormalStatus(numTxt, normalColor);
            }
            else
            {
                UIHelper.FullStatus(numTxt, fullColor);
            }
            AddEventListener();
            // Set after drawing, so a later inventory change repeats this same cost display.
            onChange = RefreshCost;
        }

        public void RefreshCost2(KnapsackItem knapItem, bool effect = false)
        {
            RefreshCost2(knapItem.GetItemType(), knapItem.GetNum(), effect);
        }

        public void RefreshCost2(int type, int cost)
        {
            RefreshCost2(type, cost, false);
        }

        public void RefreshCost2(int type, int cost, bool effect)
        {
            Init(type, cost, effect);
            // Reads the owned amount for ResType, which Init has just set to type.
            int num = KnapsackManager.Instance.GetItemNum(ResType);
            string fmt = format;
            if (string.IsNullOrEmpty(fmt))
            {
                // This default applies to this call only.
                fmt = "{0}/{1}";
            }
            // Example: with 30 owned, a cost of 50 and no format, it shows "30/50" in the full
            // colour.
            numTxt.text = string.Format(fmt, num, cost);
            if (num < cost)
            {
                UIHelper.FullStatus(numTxt, fullColor);
            }
            else
            {
                UIHelper.EnoughStatus(numTxt);
            }
            AddEventListener();
            onChange = RefreshCost2;
        }

        /// <summary>
        /// Stores the type and amount for OnChange, sets the icon and name from the item's format
        /// key, and updates the lock when a lock sprite exists.
        /// </summary>
        private void Init(int type, int num, bool effect = false)
        {
            ResType = type;
            resNum = num;
            icon.spriteName = GlobalFormat.KnapsackItemFormat(ResType);
            if (nameTxt != null)
            {
                nameTxt.text = LanguageManager.GetInstance().GetText(GlobalFormat.KnapsackItemFormat(ResType));
            }
            if (iconLock != null)
            {
                ResourcesConfig cfg = ResourcesManager.Instance.GetResourcesConfigById(ResType);

                // The item is locked when its OpenLevel is above the player's current level; an
                // item without config is treated as level 0. Example: OpenLevel 10 at player level
                // 8 gives 10 > 8, so it is locked.
                iconLock.enabled = (cfg == null ? 0 : cfg.OpenLevel) > PlayerLevelManager.Instance.GetCurrentLevel();
                if (iconLock.enabled)
                {
                    // The count is hidden while locked and shown again on a later unlocked
                    // refresh.
                    numTxt.gameObject.SetActive(false);
                }
                else
                {
                    numTxt.gameObject.SetActive(true);
                }
            }

            if (effect)
            {
                ShowEffect(type);
            }
        }

        private void AddEventListener()
        {
            if (!addListener)
            {
                addListener = true;
                KnapsackManager.Instance.changeNumEvent += OnChange;
            }
        }

        private void OnChange(int type)
        {
            // A controller whose behavior has been cleared unsubscribes instead of redrawing.
            if (mBehavior == null)
            {
                RemoveListener();
                return;
            }

            if (ResType == type && onChange != null)
            {
                onChange(ResType, resNum);
            }
        }

        public void ShowEffect(bool state)
        {
            if (state)
            {
                // Shows the effect for the current ResType, creating the effect on first use.
                ShowEffect(this.ResType);
            }
            else if (knapEffect != null)
            {
                knapEffect.SetActive(false);
            }
        }

        private void ShowEffect(int id)
        {
            // The effect object is created once per item and reused on later calls.
            if (knapEffect == null)
            {
                knapEffect = KnapsackItemEffect.Create(icon);
            }
            knapEffect.ShowEffect(id);
        }

        #endregion

        // 详情
        private void OnIconPress(GameObject obj, bool status)
        {
            // Type 0, set by RefreshNull, and these resource keys have no detail popup.
            if (ResType == 0 || ResType == (int)ResourcesKey.PlayerLevel || ResType == (int)ResourcesKey.Vip
                || ResType == (int)ResourcesKey.UseTime || ResType == (int)ResourcesKey.DragonXP
                || ResType == (int)ResourcesKey.BuildXp)
            {
                return;
            }
            if (status)
            {
                // Special items show the virtual resource popup instead of config-based details.
                if (ResourcesManager.specialItem.Contains(ResType))
                {
                    ItemDetailController.ShowVirtualRes(this.gameObject, ResType);
                    return;
                }
                ResourcesConfig res = ResourcesManager.Instance.GetResourcesConfigById(ResType);
                // Types without config show nothing.
                if (res == null)
                {
                    return;
                }
                ItemDetailController.ShowResDetail(this.gameObject, ResType, this.detailType);
            }
            else
            {
                ItemDetailController.Hide();
            }
        }
    }
}
