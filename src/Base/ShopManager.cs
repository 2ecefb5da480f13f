/*
 * Singleton that holds the store catalog and runs the purchase flow. The catalog is requested on
 * the first fetch_player_info event and stored by good id, and IAP ids are sent to the third-party
 * SDK. A purchase sets isPaying, queues the caller's callback and asks the server for an order
 * number. GetOrderSuccess hands that order to the SDK or abandons the purchase. The server's
 * SHOP_DO_BUY message runs OnBuySuccess, which builds the reward and calls the oldest queued
 * callback. isPaying and the callback queue must change together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Base
{
    public class ShopManager : LMonoBehaviour
    {
        /// <summary>
        /// Set when a purchase starts; cleared by order failure, an abandoned order, buy success or
        /// CanelPay. While it is set, new purchases are refused.
        /// </summary>
        public bool isPaying = false;
        public ShopManager(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;

            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
            EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", OnFetchPlayerInfo);
            MessageManager.Instance.AddListener( (int)SocketProtocols.SHOP_DO_BUY, OnBuySuccess);

        }

        public static ShopManager Instance { get; protected set; }

        private Dictionary<int, ShopConfig> shopDic = new Dictionary<int, ShopConfig>();



        /// <summary>
        /// One callback is queued per accepted purchase and removed on order failure, an abandoned
        /// order, cancel, or after the success callback. Because isPaying blocks new purchases, the
        /// queue normally holds at most one entry.
        /// </summary>
        private Queue<Action<ShopConfig, RewardInfo>> buyCallBack = new Queue<Action<ShopConfig, RewardInfo>>();

        /// <summary>
        /// Remembers which good the pending order request is for, because the order reply is
        /// matched to its good through this field.
        /// </summary>
        private int tempGoodId;

        public bool CanPayNow()
        {
            if(isPaying)
            {
                // Shows a tip when a payment is already running; the return value is the inverse
                // of isPaying.
                WeakTipController.Create("Paying Now.");
            }
            return !isPaying;
        }
        
        private void OnFetchPlayerInfo(JsonValue json)
        {
            RequestGoodInfo();
            // The listener removes itself, so the catalog request is sent only on the first
            // player-info fetch.
            EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", OnFetchPlayerInfo);
        }

        private void RequestGoodInfo()
        {
            // InitConfig is the success handler, with no failure handler, and the request does not
            // block the UI.
            SocketNetCommand cmd = new SocketNetCommand((short)NetProtocol.ON_GET_GOODS, InitConfig, null);
            cmd.SetIsBlock(false);
            cmd.AddField("storeId", GamePlatform.GetInstance().GetStoreId());
            SocketManager.GetInstance().SendToLoad(cmd);
        }

        public void GetGoodInfo(int goodType, Action<List<ShopConfig>> onSuccess)
        {
            // Before the catalog has loaded, shopDic is empty and onSuccess is never called, so
            // callers get nothing rather than an empty list.
            if (shopDic.Count > 0)
            {
                if (onSuccess != null)
                    onSuccess(GetShopByType(goodType));
            }
        }

        private void InitConfig(JsonValue json)
        {
            // The catalog is rebuilt from scratch, and Dictionary.Add throws if two goods share an
            // id.
            shopDic.Clear();
            JsonValue jsonArray = json.Get("goods");
            ShopConfig config = null;
            string iapString = string.Empty;
            for (int i = 0, len = jsonArray.GetLength(); i < len; i++)
            {
                config = new ShopConfig();
                config.Load(jsonArray.Get(i));
                
                shopDic.Add(config.ID, config);

                if (!string.IsNullOrEmpty(config.iap))
                {
                    // Non-empty IAP ids are joined with commas, so goods with ids a, b and c give
                    // "a,b,c".
                    iapString += config.iap;
                    if(i < len - 1)
                    {
                        iapString += ",";
                    }
                }
            }

            // The product query goes to the SDK only on third-party SDK builds.
            if(PlatformMetaData.Instance.IsThirdSdk)
                MobileSDK.GetIABProducts(iapString);
        }

        public void ThirdResetCofnigs(JsonValue json)
        {
            // Each JSON key is treated as an IAP id; its string value replaces that good's Title.
            // Keys with no matching good are skipped.
            string[] keys = json.GetKeys();
            List<ShopConfig> list = shopDic.Values.ToList();

            for(int i = 0;   i < keys.Length; i++)
            {
                ShopConfig config = list.Find((c) => c.iap.Equals(keys[i]));
                if (config == null) continue;
                JsonValue value = json.Get(keys[i]);
                BJDebug.LogCG("ThirdResetConfigs " + JsonUtility.ToStringForJS(value));
                config.SetTitle(value.GetString());

            }
        }

        private ShopConfig GetConfigById(int id)
        {
            ShopConfig config = null;
            // Returns null for an unknown id instead of throwing.
            if(shopDic.ContainsKey(id))
            {
                config = shopDic[id];
            }
            return config;
        }

        private List<ShopConfig> GetShopByType(int goodType)
        {
            List<ShopConfig> result = new List<ShopConfig>();
            // Goods are filtered by GoodType; the result is a new list, so callers may change it
            // without touching the catalog.
            foreach(ShopConfig config in shopDic.Values)
            {
                if(config.GoodType == goodType)
                {
                    result.Add(config);
                }
            }
            return result;
        }

    	private void Clear()
        {
			// Drops the singleton and the catalog and unregisters both listeners. The
			// fetch_player_info listener has already removed itself.
			Instance = null;
            shopDic.Clear();
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
            MessageManager.Instance.RemoveListener( (int)SocketProtocols.SHOP_DO_BUY, OnBuySuccess);
		}

        public void BuyGoodCommand(int goodId, Action<ShopConfig, RewardInfo> onSuccess)
        {
            if(isPaying)
            {
                WeakTipController.Create("Paying Now.");
                return;
            }
            // The flag is set before the request goes out, so a second tap during the round trip
            // is refused.
            Instance.isPaying = true;
            buyCallBack.Enqueue(onSuccess);
            GetOrderNoCommand(goodId);
        }


        public void GetOrderNoCommand(int goodId)
        {
            tempGoodId = goodId;
            SocketNetCommand cmd = new SocketNetCommand((short)NetProtocol.ON_GET_ORDER_NO, GetOrderSuccess, OnGetOrderNoFail);
            cmd.AddField("loginId", SessionManager.GetInstance().GetLoginId());
            cmd.AddField("areaId", SessionManager.GetInstance().GetCurrentServerId());
            cmd.AddField("accountType", GamePlatform.GetInstance().GetAccountType());
            cmd.AddField("goodId", goodId);
            cmd.AddField("storeId", GamePlatform.GetInstance().GetStoreId());
            cmd.AddField("roleName", PlayerInfo.GetInstance().GetName());
            SocketManager.GetInstance().SendToLoad(cmd);
        }


        private void GetOrderSuccess(JsonValue json)
        {
            string orderNo = json.Get("orderNo").GetString();
            

            BJDebug.LogCG("订单号： "+ orderNo);

            var server = SessionManager.GetInstance().GetCurrentServer();
            var shop = GetConfigById(tempGoodId);

            // With a known good on an SDK build, the order goes to MobileSDK.Pay and isPaying
            // stays set until OnBuySuccess or CanelPay.
            if(shop != null && PlatformMetaData.Instance.IsThirdSdk)
            {
                MobileSDK.Pay(shop.iap, server.Id.ToString(), PlayerInfo.GetInstance().GetGpId(),
                                       orderNo, shop.adjustToken, shop.Price);
            }else if(shop == null)
            {
                // An unknown good id ends the purchase and drops its queued callback.
                isPaying = false;
                buyCallBack.Dequeue();
                BJDebug.LogCG("Buy Fail: Error Order Id..");
            }
            else
            {
                // A known good on a non-SDK build is likewise abandoned and its callback dropped.
                isPaying = false;
                buyCallBack.Dequeue();
                BJDebug.LogCG("Buy STOP: NO Third SDK Status..");
            }
            
            if(!PlatformMetaData.Instance.IsThirdSdk)
            {
                isPaying = false;
            }
        }

        private void OnGetOrderNoFail(JsonValue json)
        {
            // The order request failed: the queued callback is dropped, the pay lock is released
            // and a localized tip is shown.
            buyCallBack.Dequeue();
            isPaying = false;
            WeakTipController.Create(LanguageTool.GetText(LanguageShopKeys.shop_get_order_fail));
        }

        private void OnBuySuccess(JsonValue json)
        {
            // The lock is cleared first, even when no callback is waiting.
            isPaying = false;

            int goodId = 0;
            // The good comes from the server message, not from tempGoodId.
            goodId = json.Get("goodId").GetInt();

            if(buyCallBack.Count > 0)
            {
                var callBack = buyCallBack.Peek();

                if (callBack != null)
                {
                    ShopConfig config = GetConfigById(goodId);

                    // GoodTypes 0, 2 and 3 add the base Money to the recharge total; type 1 does
                    // not.
                    if (config.GoodType == 0 || config.GoodType == 2 || config.GoodType == 3) 
                        RechargeRewardManager.Instance.AddRecharge(config.Money);

                    KnapsackItem item = null;
                    // Example: GoodType 0 with Money 100 and MoneyGift 20 grants 120 diamonds and
                    // adds 100 to the recharge total. Type 1 grants Money + MoneyGift coins. Any
                    // other type grants only Money as diamonds.
                    if (config.GoodType == 0)
                    {
                        item = KnapsackItem.Create((int)BaseKnapsackType.Diamond, config.Money + config.MoneyGift);
                    }
                    else if (config.GoodType == 1)
                    {
                        item = KnapsackItem.Create((int)BaseKnapsackType.Coin, config.Money + config.MoneyGift);
                    }
                    else
                    {
                        item = KnapsackItem.Create((int)BaseKnapsackType.Diamond, config.Money);
                    }

                    RewardInfo reward = RuleInfo<RewardInfo>.Create(item);
                    // The callback is peeked, run, and only then dequeued, so it runs while it is
                    // still at the head of the queue.
                    callBack(config, reward);

                    buyCallBack.Dequeue();

                    RewardManager.Instance.ResetFromServer();
                }
            }

            // Tips are refreshed on every buy message, whether or not a callback ran.
            ActivePlanManager.Instance.RefreshTips();
        }

        public void CanelPay()
        {
            isPaying = false;
            // Queue.Dequeue throws on an empty queue, so this must follow a purchase that queued a
            // callback.
            buyCallBack.Dequeue();
        }
    }
}
