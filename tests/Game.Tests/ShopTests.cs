using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Nodes;
using Base;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop jobs in the logged-in game: the real-money shop and its order, the recharge rewards, the
/// discount mall and its gift packs, the week and month cards, the medal shop and the prize claw.
/// </summary>
[Collection("Game")]
public class ShopTests
{
    private const string Shop = GameSession.Anchor + "ShopPanel/";
    private readonly GameSession session_;

    public ShopTests(GameSession session)
    {
        session_ = session;
    }

    /// <summary>Passes every call on to the SDK the game chose, keeping the pay calls.</summary>
    public class PayRecorder : DispatchProxy
    {
        public MobileSDKInterface Sdk;
        public List<object[]> Pays = new List<object[]>();

        protected override object Invoke(MethodInfo method, object[] args)
        {
            if (method.Name == "Pay")
            {
                Pays.Add(args);
            }
            return method.Invoke(Sdk, args);
        }
    }

    [Fact]
    public void RealMoneyShop_AnOrderReachesTheSdkPayAndNothingIsCreditedUnpaid()
    {
        FieldInfo sdkField = typeof(MobileSDK).GetField("sdk_", BindingFlags.NonPublic | BindingFlags.Static);
        MobileSDKInterface sdk = (MobileSDKInterface)sdkField.GetValue(null);
        Assert.IsType<MobileDummySDK>(sdk);
        MobileSDKInterface proxy = DispatchProxy.Create<MobileSDKInterface, PayRecorder>();
        PayRecorder recorder = (PayRecorder)(object)proxy;
        recorder.Sdk = sdk;
        int diamonds = KnapsackManager.Instance.GetDiamond();
        int recharged = RechargeRewardManager.Instance.RechargeTotalMoney;
        session_.Server.SetReply(302, new JsonObject { ["orderNo"] = "order-1" });
        sdkField.SetValue(null, proxy);
        PlatformMetaData.Instance.IsThirdSdk = true;
        try
        {
            // As the HUD's diamond button, once the goods list has come.
            WaitForGoods();
            ShopPanelController.Create(ShopType.BuyDiamond);
            GameSession.Run(0.1f);
            string item = Shop + "BuyDiamond/BuyDiamond_ScrollView/BuyDiamond_Grid/00";
            Assert.Equal("$0.99", GameSession.Text(item + "/Title"));
            Assert.Equal("60", GameSession.Text(item + "/RewardItem/NumLabel"));
            Assert.Equal("6", GameSession.Text(item + "/Free/Free_Item/NumLabel"));

            GameSession.Click(item);
            Assert.True(GameSession.RunUntil(() => recorder.Pays.Count > 0), "no pay call");
            JsonObject order = session_.Server.Received(302)[0];
            Assert.Equal(1, (int)order["goodId"]);
            Assert.Equal(PlayerInfo.GetInstance().GetName(), (string)order["roleName"]);
            Assert.Equal(new object[] { "diamond_60", "1", PlayerInfo.GetInstance().GetGpId(), "order-1", "d60", 0.99 }, recorder.Pays[0]);

            // The desktop SDK answers nothing: the purchase waits, nothing is credited, and a second
            // order is refused while it waits.
            GameSession.Run(1);
            Assert.Equal(diamonds, KnapsackManager.Instance.GetDiamond());
            Assert.Equal(recharged, RechargeRewardManager.Instance.RechargeTotalMoney);
            Assert.Null(GameSession.Find(GameSession.Anchor + "ShopBuySuccessPanel"));
            GameSession.Click(item);
            GameSession.Run(0.5f);
            Assert.Single(session_.Server.Received(302));
            Assert.Single(recorder.Pays);
        }
        finally
        {
            if (ShopManager.Instance.isPaying)
            {
                ShopManager.Instance.CanelPay();
            }
            PlatformMetaData.Instance.IsThirdSdk = false;
            sdkField.SetValue(null, sdk);
            session_.Server.SetReply(302, null);
            CloseShop();
        }
    }

    private static void WaitForGoods()
    {
        bool loaded = false;
        Assert.True(GameSession.RunUntil(() => { ShopManager.Instance.GetGoodInfo(0, goods => loaded = true); return loaded; }), "no goods");
    }

    private static void CloseShop()
    {
        if (GameSession.Find(Shop + "CloseBtn") != null)
        {
            GameSession.Click(Shop + "CloseBtn");
            GameSession.RunUntil(() => GameSession.Find(Shop) == null);
        }
    }
}
