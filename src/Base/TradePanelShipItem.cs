/*
 * One ship button in the trade panel: Init assigns a trade port and shows its ship sprite in both
 * the normal and selected states, and a click selects the toggle and asks the open
 * TradePanelController to show that port.
 */
using UnityEngine;

namespace Base
{
    public class TradePanelShipItem : LMonoBehaviour
    {
        UISprite mShipNormalIcon;
        UISprite mShipSelectedIcon;

        TradePortBuildingData mData;

        public TradePanelShipItem(LSharpBehavior behavior) : base(behavior)
        {
            this.mShipNormalIcon = behavior.GetSprite("Ship_Item_Normal_Icon");
            this.mShipSelectedIcon = behavior.GetSprite("Ship_Item_Selected_Icon");

            EventDelegate.Add(behavior.GetComponent<UIButton>().onClick, OnClick);
        }

        public void Init(TradePortBuildingData data)
        {
            mData = data;
            // A null port blanks both sprites and disables the button and toggle, so the slot
            // shows nothing and cannot be clicked.
            if (mData == null)
            {
                mShipSelectedIcon.spriteName = mShipNormalIcon.spriteName = string.Empty;
                mBehavior.GetComponent<UIButton>().enabled = false;
                mBehavior.GetComponent<UIToggle>().enabled = false;
            }
            else
            {
                mShipSelectedIcon.spriteName = mShipNormalIcon.spriteName = GlobalFormat.ShipSpriteName(mData.ShipInfo.ShipId);
            }
        }

        /// <summary>
        /// Relies on TradePanelController.Instance, which is set only while a trade panel exists.
        /// </summary>
        public void OnClick()
        {
            mBehavior.GetComponent<UIToggle>().Set(true);
            TradePanelController.Instance.RefreshShip(mData);
        }
    }
}
