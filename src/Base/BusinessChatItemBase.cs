/*
 * Shared row view for a buy order in the chat trade list. The constructor binds the child widgets
 * and subscribes to inventory count changes. Refresh(info) fills the player icon, name, level and
 * price. Subclasses fill the resource count and the click behaviour through the RefreshResNum and
 * OnTransBtnClick hooks. The info stored by Refresh is kept so that later inventory events and
 * clicks act on the current order.
 */
using System;
using UnityEngine;
using Basic;

namespace Base
{
    public class BusinessChatItemBase : LMonoBehaviour
    {
        protected KnapsackItemController resCtr;
        protected KnapsackItemController costCtr;
        protected UILabel nameLabel;
        protected UILabel levelLabel;
        protected UIButton transBtn;
        protected BusinessItemInfo info;

        PlayerIconController iconCtr;

        public BusinessChatItemBase(LSharpBehavior lsb) : base(lsb)
        {
            resCtr = LSharpHelper.GetLSharp<KnapsackItemController>(mBehavior.GetCtrl("ResCtr"));
            costCtr = LSharpHelper.GetLSharp<KnapsackItemController>(mBehavior.GetCtrl("CostCtr"));
            nameLabel = mBehavior.GetLabel("NameLabel");
            levelLabel = mBehavior.GetLabel("Icon_Level");

            mBehavior.GetTextPair("WantToBuyLabel").Replace("want_to_buy");
            UIHelper.SetBrownLabel(mBehavior.GetLabel("WantToBuyLabel"));


            iconCtr = LSharpHelper.GetLSharp<PlayerIconController>(mBehavior.GetCtrl("IconCtr"));
            transBtn = mBehavior.GetBtn("BG");

            EventDelegate.Add(transBtn.onClick, OnTransBtnClick);
            // Pointing the button's drag component at the enclosing scroll view lets a drag that
            // starts on the row still scroll the list.
            transBtn.GetComponent<UIDragScrollView>().scrollView = transBtn.GetComponentInParent<UIScrollView>();

            // OnDestroy removes this handler again, so the subscription lasts only as long as the
            // row.
            KnapsackManager.Instance.changeNumEvent += OnResNumChange;
        }

        public virtual void Refresh(BusinessItemInfo info)
        {
            this.info = info;


            iconCtr.Set(info.GpId, info.Icon);
            nameLabel.text = info.Name;
            UIHelper.SetDarkGreenLabel(nameLabel);

            levelLabel.text = info.Level.ToString();

            // The cost widget always shows item 101 with the order's total Price.
            costCtr.Refresh(KnapsackItem.Create(101, info.Price), false);

            RefreshResNum();
        }

        protected virtual void OnTransBtnClick()
        {
            
        }

        protected void OnResNumChange(int id)
        {
            // info is null until the first Refresh, and count changes for any item id other than
            // the order's ResID are ignored.
            if(info != null && info.ResID == id)
            {
                RefreshResNum();
            }
        }

        protected virtual void RefreshResNum()
        {
        }

        public override void OnDestroy()
        {
            KnapsackManager.Instance.changeNumEvent -= OnResNumChange;
        }
    }
}
