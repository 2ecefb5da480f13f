/*
 * Drives one page-number button under the ship panel; Init stores its ship id and position and
 * shows the ship's icon. A click is ignored while a flip is running or when this button is already
 * selected. Otherwise it asks the panel to jump to its index and moves the single selection
 * marker, tracked by the static lastSelect, onto itself.
 */
using UnityEngine;

namespace Base
{
    public class TradeShipPageNum : LMonoBehaviour
    {
        static TradeShipPageNum lastSelect;

        UISprite shipIcon;
        GameObject selectObj;

        int index;
        int shipId;

        public TradeShipPageNum(LSharpBehavior behavior) : base(behavior)
        {
            shipIcon = mBehavior.GetSprite("Icon");
            selectObj = mBehavior.GetCtrl("Select");
            selectObj.SetActive(false);

            EventDelegate.Add(GetComponent<UIButton>().onClick, OnNumClick);
        }

        public void Init(int id, int i)
        {
            index = i;

            shipId = id;

            shipIcon.spriteName = GlobalFormat.ShipSpriteName(shipId);
            UIHelper.AdaptiveSprite(shipIcon);
        }

        private void OnNumClick()
        {
            if (!TradeShipPanelController.Instance.TurnEnable())
            {
                return;
            }

            if (lastSelect == this)
            {
                return;
            }

            TradeShipPanelController.Instance.Select(index);
            SetSelect();
        }

        public void SetSelect()
        {
            if (lastSelect != null)
            {
                lastSelect.selectObj.SetActive(false);
            }

            selectObj.SetActive(true);
            lastSelect = this;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Clearing the static reference keeps a destroyed button from being toggled by the
            // next SetSelect.
            lastSelect = null;
        }
    }
}
