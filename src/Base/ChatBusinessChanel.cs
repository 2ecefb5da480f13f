/*
 * Runs the trade tab of chat. It requests the buy-order list from the server when created and on
 * demand, and keeps the decoded orders in infoList. It drives a recycled grid whose items pick the
 * self or other row view and refresh it with the matching order. Rows call RemoveItem after a
 * successful fill or order change, which shrinks the list and resizes the grid. The publish button
 * opens the publish panel once the player reaches the order level, and CurBuyCount tracks how many
 * listed orders belong to the player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    public class ChatBusinessChanel : LMonoBehaviour
    {
        private const string ITEM_GUI_PATH = "BusinessChatItem";

        public static ChatBusinessChanel Instance;

        PublishBuyInfoPanel publishInfo;
        UIButton publishBuyInfoBtn;
        UILabel publicshBuyInfoBtnLab;
        UIGridEx itemGrid;

        List<BusinessItemInfo> infoList = new List<BusinessItemInfo>();
        public int CurBuyCount;

        public ChatBusinessChanel(LSharpBehavior lsb) : base(lsb)
        {
            Instance = this;

            publishBuyInfoBtn = mBehavior.GetBtn("BP_PublishBuyInfo_Btn");
            publishInfo = LSharpHelper.GetLSharp<PublishBuyInfoPanel>(mBehavior.GetCtrl("BP_BuyPanelInfo"));
            publicshBuyInfoBtnLab = mBehavior.GetLabel("BP_PublishBuyInfo_Btn_Label");
            if(PlayerLevelManager.Instance.currentLevel >= ChatManager.OPEN_ORDER_LEVEL)
            {
                publicshBuyInfoBtnLab.text = LanguageManager.GetInstance().GetText("publish_buy_info");
            }else
            {
                publicshBuyInfoBtnLab.text = string.Format(LanguageManager.GetInstance().GetText("mall_order_level"), ChatManager.OPEN_ORDER_LEVEL);
            }

            itemGrid = mBehavior.GetCtrl("Item_Grid").GetComponent<UIGridEx>();

            // The template is created inactive under the grid and handed to it as the item prefab.
            GameObject itemTemplate = AssetBundleLoad.Instance.CreateGameObject(ITEM_GUI_PATH);
            itemTemplate.SetActive(false);
            itemTemplate.transform.parent = itemGrid.transform;
            itemGrid.itemPrefab = itemTemplate;
            itemGrid.onInitializeItem = OnInitializeItem;

            EventDelegate.Add(publishBuyInfoBtn.onClick, OnPublishBuyInfoBtnClick);

            RequestInfo();

            UIHelper.SetYellowBtnLabel(publicshBuyInfoBtnLab);
        }

        public override void OnDestroy()
        {
            Instance = null;
            base.OnDestroy();
        }

        void OnPublishBuyInfoBtnClick()
        {
            if(PlayerLevelManager.Instance.currentLevel >= ChatManager.OPEN_ORDER_LEVEL)
            {
                PublishInfoActive(true);
            }
            else
            {
                WeakTipController.Create(string.Format(LanguageManager.GetInstance().GetText("mall_order_level"), ChatManager.OPEN_ORDER_LEVEL));
            }
        }

        public void PublishInfoActive(bool active)
        {
            // The publish button and the publish panel are shown alternately.
            publishBuyInfoBtn.gameObject.SetActive(!active);
            publishInfo.SetActive(active);
        }

        public void RequestInfo()
        {
            SocketNetCommand cmd = new SocketNetCommand(mBehavior, 21248, RequestInfoSuccess, null);
            cmd.SetIsBlock(false);

            SocketManager.GetInstance().Send(cmd);
        }

        void RequestInfoSuccess(JsonValue json)
        {
            // The count and list are reset before the ChatController check. With no chat
            // controller, the reply leaves them empty and the grid is not resized.
            CurBuyCount = 0;
            infoList.Clear();
            JsonValue array = json.Get("buyList");

            if (ChatController.Instance == null)
            {
                return;
            }
            if (array.GetLength() != 0)
            {
                ChatController.Instance.SetBusinessNotify(true);
            }

            for (int i = 0; i < array.GetLength(); i++)
            {
                
                BusinessItemInfo info = new BusinessItemInfo(array.Get(i));

                // Other players' orders are kept only while Selling. The player's own orders are
                // kept in every status and counted in CurBuyCount.
                if(!info.IsSelf() && info.Status != GoodsStatus.Selling)
                {
                    continue;
                }

                if(info.IsSelf())
                {
                    CurBuyCount++;
                }

                infoList.Add(info);
            }
                

            infoList.Sort((x, y) =>
            {
                //先判断自己的 再判断时间   [自己的放列表上方]
                bool mIsSelf = x.IsSelf();
                bool otIsSelf = y.IsSelf();

                // Own orders sort before others, and within each group an earlier Time comes
                // first, e.g. 100 before 250.
                if(mIsSelf && !otIsSelf)
                {
                    return -1;
                }
                if(!mIsSelf && otIsSelf)
                {
                    return 1;
                }

                return (int)(x.Time - y.Time); 
            });
            itemGrid.Resize(infoList.Count);
        }

        void OnInitializeItem(GameObject obj, int index)
        {
            ChatItemSelect itemSel = LSharpHelper.GetLSharp<ChatItemSelect>(obj);
            // GetObj with IsSelf picks the self or other variant of the row, and that variant's
            // behaviour is looked up as BusinessChatItemBase.
            LSharpHelper.GetLSharp<BusinessChatItemBase>(itemSel.GetObj(infoList[index].IsSelf())).Refresh(infoList[index]);
        }

        public void RemoveItem(BusinessItemInfo info)
        {
            // The count never drops below 0, even if an own order is removed twice.
            if(info.IsSelf() && CurBuyCount > 0)
            {
                CurBuyCount--;
            }
            infoList.Remove(info);
            itemGrid.Resize(infoList.Count);
        }

    }
}
