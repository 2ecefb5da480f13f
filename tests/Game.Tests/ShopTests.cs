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
/// Screens open as the HUD's buttons and the activity building open them.
/// </summary>
[Collection("Game")]
public class ShopTests
{
    /// <summary>
    /// Panel paths under the UI anchor; each ends in a slash so child names can be appended
    /// directly, and Close trims it to find the panel itself.
    /// </summary>
    private const string Front = GameSession.Anchor + "MainPanel/FrontPanel/";
    private const string Shop = GameSession.Anchor + "ShopPanel/";
    private const string Active = GameSession.Anchor + "ActivePanel/";
    private const string Medal = GameSession.Anchor + "MedalShopPanel/";
    private const string Gift = GameSession.Anchor + "GiftPanel/";
    /// <summary>
    /// The grid whose children are the medal shop's goods, in the order MedalGoods lists them.
    /// </summary>
    private const string MedalItems = Medal + "Info_ScrollView/Info_Grid/Info_ContainerItem/Info_ContainerItem_Grid";

    /// <summary>
    /// The shared logged-in game; its Server records what the game sent and answers with replies
    /// set through SetReply.
    /// </summary>
    private readonly GameSession session_;

    public ShopTests(GameSession session)
    {
        session_ = session;
        // No test acts until the cloud animation's controller is gone; the message names the
        // failure if it never goes.
        Assert.True(GameSession.RunUntil(() => CloudAnimationController.Instance == null), "the clouds did not open");
    }

    /// <summary>Passes every call on to the SDK the game chose, keeping the pay calls.</summary>
    public class PayRecorder : DispatchProxy
    {
        /// <summary>
        /// Must be set before any call reaches the proxy, since Invoke forwards every call to it.
        /// </summary>
        public MobileSDKInterface Sdk;
        /// <summary>
        /// The argument arrays of the Pay calls, in the order they were made.
        /// </summary>
        public List<object[]> Pays = new List<object[]>();

        /// <summary>
        /// DispatchProxy routes every interface call here; a call named Pay is recorded and then
        /// still forwarded, so the wrapped SDK behaves as it would without the proxy.
        /// </summary>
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
    public void RealMoneyShop_AnOrderReachesTheSdkPayAndIsCreditedOnlyOncePaid()
    {
        // MobileSDK keeps the chosen SDK in the private static field sdk_; reading and writing it
        // by reflection lets the test put the proxy in and restore the original in finally.
        FieldInfo sdkField = typeof(MobileSDK).GetField("sdk_", BindingFlags.NonPublic | BindingFlags.Static);
        MobileSDKInterface sdk = (MobileSDKInterface)sdkField.GetValue(null);
        // The proxy wraps whatever is there; this pins it to the dummy SDK that the later steps of
        // the test assume.
        Assert.IsType<MobileDummySDK>(sdk);
        // The object Create returns both implements MobileSDKInterface and is a PayRecorder, so
        // the cast through object reaches Pays and Sdk.
        MobileSDKInterface proxy = DispatchProxy.Create<MobileSDKInterface, PayRecorder>();
        PayRecorder recorder = (PayRecorder)(object)proxy;
        recorder.Sdk = sdk;
        int diamonds = KnapsackManager.Instance.GetDiamond();
        int recharged = RechargeRewardManager.Instance.RechargeTotalMoney;
        // The new order is then Received(302)[orders], whatever earlier tests sent.
        int orders = session_.Server.Received(302).Count;
        session_.Server.SetReply(302, new JsonObject { ["orderNo"] = "order-1" });
        sdkField.SetValue(null, proxy);
        // With IsThirdSdk set the purchase goes on to the SDK's Pay; the next test, without it,
        // sees the order end by itself.
        PlatformMetaData.Instance.IsThirdSdk = true;
        try
        {
            OpenShop();
            string item = Shop + "BuyDiamond/BuyDiamond_ScrollView/BuyDiamond_Grid/00";
            Assert.Equal("$0.99", GameSession.Text(item + "/Title"));
            Assert.Equal("60", GameSession.Text(item + "/RewardItem/NumLabel"));
            // 60 base and 6 free: together the 66 credited once payment is pushed.
            Assert.Equal("6", GameSession.Text(item + "/Free/Free_Item/NumLabel"));

            GameSession.Click(item);
            // Pay comes only after the order request is answered, so the test waits on Pays rather
            // than a fixed time.
            Assert.True(GameSession.RunUntil(() => recorder.Pays.Count > 0), "no pay call");
            JsonObject order = session_.Server.Received(302)[orders];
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
            // Still one order and one Pay: a click while isPaying is true sends nothing.
            Assert.Equal(orders + 1, session_.Server.Received(302).Count);
            Assert.Single(recorder.Pays);

            // Paid (the store's word, pushed here by the test), the pack's 60 and 6 diamonds are
            // credited and shown.
            session_.Push("{\"type\":16,\"goodId\":1}");
            // The success panel appears only once the push is handled, so the test waits for its
            // label before reading it.
            GameSession.WaitFor(GameSession.Anchor + "ShopBuySuccessPanel/RewardItem/NumLabel");
            Assert.Equal("X66", GameSession.Text(GameSession.Anchor + "ShopBuySuccessPanel/RewardItem/NumLabel"));
            Assert.Equal(diamonds + 66, KnapsackManager.Instance.GetDiamond());
            // The recharge total grows by the base 60 only, not by the 66 credited.
            Assert.Equal(recharged + 60, RechargeRewardManager.Instance.RechargeTotalMoney);
            GameSession.Click(GameSession.Anchor + "MaskPanel/Mask");
            GameSession.WaitGone(GameSession.Anchor + "ShopBuySuccessPanel");
        }
        finally
        {
            // A failure while the order waited would leave isPaying true and refuse the orders of
            // later tests; CanelPay clears it.
            if (ShopManager.Instance.isPaying)
            {
                ShopManager.Instance.CanelPay();
            }
            PlatformMetaData.Instance.IsThirdSdk = false;
            sdkField.SetValue(null, sdk);
            // Rewards the starting count less the current one, which is -66 after a credit,
            // bringing the diamonds back to where they were.
            KnapsackManager.Instance.Reward(102, diamonds - KnapsackManager.Instance.GetDiamond());
            // Likewise -60 once the pack was credited, returning the recharge total to its start.
            RechargeRewardManager.Instance.AddRecharge(recharged - RechargeRewardManager.Instance.RechargeTotalMoney);
            session_.Server.SetReply(302, null);
            Close(Shop);
        }
    }

    [Fact]
    public void RealMoneyShop_WithoutAStoreSdkAnOrderEndsUnpaidAndTheNextIsTaken()
    {
        int diamonds = KnapsackManager.Instance.GetDiamond();
        int orders = session_.Server.Received(302).Count;
        session_.Server.SetReply(302, new JsonObject { ["orderNo"] = "order-2" });
        try
        {
            OpenShop();
            string item = Shop + "BuyDiamond/BuyDiamond_ScrollView/BuyDiamond_Grid/00";
            GameSession.Click(item);
            // No Pay is awaited here; the order ends unpaid by itself, which lets the next click
            // through.
            Assert.True(GameSession.RunUntil(() => !ShopManager.Instance.isPaying), "the order did not end");
            GameSession.Click(item);
            // orders + 2 counts both the first order and the one sent after it ended.
            Assert.True(GameSession.RunUntil(() => session_.Server.Received(302).Count == orders + 2), "the next order was not sent");
            GameSession.RunUntil(() => !ShopManager.Instance.isPaying);
            // Neither order credited any diamonds.
            Assert.Equal(diamonds, KnapsackManager.Instance.GetDiamond());
        }
        finally
        {
            session_.Server.SetReply(302, null);
            Close(Shop);
        }
    }

    [Fact]
    public void RechargeRewards_TiersShowWhatIsLeftAndTheFirstRechargeLeadsToTheDiamonds()
    {
        const string First = GameSession.Anchor + "FirstRechargePanel/";
        try
        {
            OpenShop();
            // The third tab of the shop's buttons opens the recharge rewards.
            GameSession.Click(Shop + "BtnGrid/02");
            string row = Shop + "RechargeReward/RechargeReward_ScrollView/RechargeReward_Grid/01/";
            Assert.Equal("10", GameSession.Text(row + "Detail/Detail_Value"));
            // The tier's 10 less a recharge total of 0 leaves 10 more to recharge.
            Assert.Equal("Recharge 10 more", GameSession.Text(row + "ProgressBar/ProgressBar_Label"));
            Assert.Equal("X500", GameSession.Text(row + "RewardGrid/01/NumLabel"));
            // No claim button while the tier is not reached.
            Assert.Null(GameSession.Find(row + "GetBtn"));
            Close(Shop);

            // As the recharge manager opens it once the player has the level for it.
            FirstRechargeController.Create();
            GameSession.Run(0.1f);
            // The first page has no left button; R_Btn moves to page 1, page 0 goes and the
            // indicator for page 01 is selected.
            Assert.Null(GameSession.Find(First + "L_Btn"));
            GameSession.Click(First + "R_Btn");
            Assert.Null(GameSession.Find(First + "0"));
            Assert.Equal("page_selected", GameSession.Find(First + "PageHitGrid/01").GetComponent<UISprite>().spriteName);
            Assert.Equal("10 more to recharge", GameSession.Text(First + "1/GoBtn/Btn_Label"));
            // The page's go button leads to the shop's diamonds.
            GameSession.Click(First + "1/GoBtn");
            Assert.True(GameSession.RunUntil(() => GameSession.Find(Shop + "BuyDiamond") != null), "the diamonds did not open");
        }
        finally
        {
            // Close only clicks a panel's close button when the panel exists, so closing both is
            // harmless whichever is open.
            Close(Shop);
            Close(First);
        }
    }

    [Fact]
    public void RechargeRewards_AReachedTierIsClaimedAndShowsClaimedOnTheFirstRechargePageToo()
    {
        const string First = GameSession.Anchor + "FirstRechargePanel/";
        string row = Shop + "RechargeReward/RechargeReward_ScrollView/RechargeReward_Grid/01/";
        int sent = session_.Server.Received(22002).Count;
        try
        {
            // A recharge of 10 reaches the tier of row 01, so its claim button shows.
            RechargeRewardManager.Instance.AddRecharge(10);
            OpenShop();
            GameSession.Click(Shop + "BtnGrid/02");
            GameSession.Click(row + "GetBtn");
            Assert.True(GameSession.RunUntil(() => GameSession.Find(row + "Completed") != null), "the tier was not claimed");
            // Row 01's tier goes out as rewardId 2.
            Assert.Equal(2, (int)session_.Server.Received(22002)[sent]["rewardId"]);
            Close(Shop);

            FirstRechargeController.Create();
            GameSession.Run(0.1f);
            GameSession.Click(First + "R_Btn");
            // The first recharge page reads the same claimed state as the shop's row.
            Assert.Equal("Claimed", GameSession.Text(First + "1/GoBtn/Btn_Label"));
        }
        finally
        {
            Close(Shop);
            Close(First);
            // As the log-in's profile had it: nothing spent, nothing claimed.
            RechargeRewardManager.Instance.FirstRechargeList.Clear();
            // The total and claims are rebuilt through the manager's own parsing of a mallInfo
            // object with a zero total and no rewards.
            RechargeRewardManager.Instance.LoadNetInfo(BJFramework.JsonUtility.ToObject("{\"mallInfo\": {\"rechargeTotalMoney\": 0, \"rechargeReward\": []}}"));
        }
    }

    [Fact]
    public void DiscountMall_APackIsBoughtWithDiamondsUpToItsLimit()
    {
        const string List = GameSession.Anchor + "RewardListPanel/";
        int coins = KnapsackManager.Instance.GetCoin();
        int diamonds = KnapsackManager.Instance.GetDiamond();
        // The buy is answered with 100 coins and 5 diamonds as rewards and 10 diamonds as the
        // cost.
        session_.Server.SetReply(22003, new JsonObject
        {
            ["rewardInfo"] = new JsonArray(new JsonObject { ["type"] = 101, ["num"] = 100 }, new JsonObject { ["type"] = 102, ["num"] = 5 }),
            ["costInfo"] = new JsonArray(new JsonObject { ["type"] = 102, ["num"] = 10 })
        });
        try
        {
            OpenShop();
            GameSession.Click(Shop + "BtnGrid/03");
            // Row 01 is a pack with a limit of one.
            string pack = Shop + "Limit/Limit_ScrollView/Limit_Grid/01";
            Assert.Equal("Starter pack", GameSession.Text(pack + "/Title"));
            Assert.Equal("10", GameSession.Text(pack + "/InfoGrid/CostTable/CostPrice_Now"));
            Assert.Equal("0/1", GameSession.Text(pack + "/InfoGrid/InfoItem/Info_Num"));
            GameSession.Click(pack);
            Assert.Equal("100", GameSession.Text(Gift + "ResGrid/ResItem/NumLabel"));
            // With a limit of one, the count cannot be raised.
            Assert.False(GameSession.Find(Gift + "AddBtn").GetComponent<Collider>().enabled);

            GameSession.Click(Gift + "BuyBtn");
            Assert.True(GameSession.RunUntil(() => GameSession.Find(List) != null), "no rewards shown");
            JsonObject buy = session_.Server.Received(22003)[0];
            Assert.Equal(1, (int)buy["id"]);
            Assert.Equal(1, (int)buy["count"]);
            Assert.Null(GameSession.Find(Gift));
            // The 10-diamond cost is taken at once, before the rewards.
            Assert.Equal(diamonds - 10, KnapsackManager.Instance.GetDiamond());
            // The rewards are taken when the list is closed.
            GameSession.Click(List + "ConfirmBtn");
            Assert.True(GameSession.RunUntil(() => GameSession.Find(List) == null), "the list did not close");
            Assert.Equal(coins + 100, KnapsackManager.Instance.GetCoin());
            // diamonds - 10 + 5 gives diamonds - 5 once the list is closed.
            Assert.Equal(diamonds - 5, KnapsackManager.Instance.GetDiamond());
            Assert.Equal("1/1", GameSession.Text(pack + "/InfoGrid/InfoItem/Info_Num"));
            // Sold out at 1/1, the pack no longer takes a click.
            Assert.False(UICamera.Click(GameSession.Find(pack)));
        }
        finally
        {
            session_.Server.SetReply(22003, null);
            // Puts back the 5 diamonds spent net and takes away the 100 coins gained.
            KnapsackManager.Instance.Reward(102, diamonds - KnapsackManager.Instance.GetDiamond());
            KnapsackManager.Instance.Cost(101, KnapsackManager.Instance.GetCoin() - coins);
            Close(Shop);
        }
    }

    [Fact]
    public void GiftPack_ContentsScaleWithTheCountUpToItsLimitAndTheCostTurnsRed()
    {
        try
        {
            OpenShop();
            GameSession.Click(Shop + "BtnGrid/03");
            // A pack of five a day.
            Assert.Equal("0/5", GameSession.Text(Shop + "Limit/Limit_ScrollView/Limit_Grid/00/InfoGrid/InfoItem/Info_Num"));
            GameSession.Click(Shop + "Limit/Limit_ScrollView/Limit_Grid/00");
            // One pack holds 300.
            Assert.Equal("300", GameSession.Text(Gift + "ResGrid/ResItem/NumLabel"));
            // At a count of one the reduce button is off.
            Assert.False(GameSession.Find(Gift + "ReduceBtn").GetComponent<Collider>().enabled);
            Assert.True(GameSession.Find(Gift + "Cost_Num").GetComponent<UILabel>().enabled);
            // Four adds take the count from 1 to 5, the pack's limit.
            for (int i = 0; i < 4; i++)
            {
                GameSession.Click(Gift + "AddBtn");
            }
            Assert.Equal("5", GameSession.Text(Gift + "InputLabel"));
            // 5 packs × 300 gives 1500.
            Assert.Equal("1500", GameSession.Text(Gift + "ResGrid/ResItem/NumLabel"));
            // At five the cost shown is the red label, reading 100.
            Assert.Equal("100", GameSession.Text(Gift + "Cost_Num_Red"));
            Assert.True(GameSession.Find(Gift + "Cost_Num_Red").GetComponent<UILabel>().enabled);
            // At the limit the add button is off.
            Assert.False(GameSession.Find(Gift + "AddBtn").GetComponent<Collider>().enabled);
            GameSession.Click(Gift + "ReduceBtn");
            Assert.Equal("4", GameSession.Text(Gift + "InputLabel"));
        }
        finally
        {
            // The gift panel is closed before the shop it was opened from.
            Close(Gift);
            Close(Shop);
        }
    }

    [Fact]
    public void WeekCard_TheDayRewardIsClaimedOnceThroughTheGiftCode()
    {
        const string Cards = Active + "Info/Info_Panel_4/Info_Panel_4_Grid/";
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // The week card is held: begun a day ago, ending in six days, today's reward not yet
        // taken, 20 diamonds a day.
        session_.Server.SetReply(21802, new JsonObject
        {
            ["weekGift"] = new JsonObject
            {
                ["giftId"] = "week-1", ["begin"] = now - 86400, ["end"] = now + 6 * 86400, ["todayFinish"] = 0,
                ["rewardInfo"] = new JsonArray(new JsonObject { ["type"] = 102, ["num"] = 20 })
            }
        });
        int diamonds = KnapsackManager.Instance.GetDiamond();
        int claims = session_.Server.Received(21801).Count;
        try
        {
            WaitForGoods();
            // The activity centre tapped, then the cards' tab.
            GameSession.Tap(BuildingType.Active);
            GameSession.Click(Active + "Info/Info_BtnGrid/4");
            Assert.True(GameSession.RunUntil(() => GameSession.Find(Cards) != null), "the cards did not open");
            GameObject week = GameSession.Find(Cards).transform.GetChild(0).gameObject;
            GameObject month = GameSession.Find(Cards).transform.GetChild(1).gameObject;
            Assert.Equal("Week card", week.FindChildDeep("Name").GetComponent<UILabel>().text);
            // (end - now) / 86400 = 6 days left.
            Assert.Equal("6 days", week.FindChildDeep("Day_2").GetComponent<UILabel>().text);
            // A held card offers no buy.
            Assert.False(week.FindChildDeep("BuyBtn").activeSelf);
            Assert.Equal("30 days", month.FindChildDeep("Day_2").GetComponent<UILabel>().text);
            // The month card is not held: it offers a buy and no claim.
            Assert.True(month.FindChildDeep("BuyBtn").activeSelf);
            Assert.False(month.FindChildDeep("GetBtn").activeSelf);

            Assert.True(UICamera.Click(week.FindChildDeep("GetBtn")));
            // The 20 diamonds are credited on the click itself, before the claim request goes out.
            Assert.Equal(diamonds + 20, KnapsackManager.Instance.GetDiamond());
            Assert.False(week.FindChildDeep("GetBtn").activeSelf);
            Assert.True(GameSession.RunUntil(() => session_.Server.Received(21801).Count > claims), "the claim was not sent");
            // The claim carries the week card's gift id in giftIds.
            Assert.Equal("week-1", (string)session_.Server.Received(21801)[claims]["giftIds"][0]);

            // The month card is bought as a shop good: an order for it, unpaid here.
            int orders = session_.Server.Received(302).Count;
            Assert.True(UICamera.Click(month.FindChildDeep("BuyBtn")));
            Assert.True(GameSession.RunUntil(() => session_.Server.Received(302).Count > orders), "no order");
            // The month card is ordered as good 4.
            Assert.Equal(4, (int)session_.Server.Received(302)[orders]["goodId"]);
            // Without IsThirdSdk the order ends unpaid, and the card still offers a buy.
            Assert.True(GameSession.RunUntil(() => !ShopManager.Instance.isPaying), "the order did not end");
            Assert.True(month.FindChildDeep("BuyBtn").activeSelf);
        }
        finally
        {
            session_.Server.SetReply(21802, null);
            // Takes away the 20 diamonds the claim gave.
            KnapsackManager.Instance.Cost(102, KnapsackManager.Instance.GetDiamond() - diamonds);
            Close(Active);
        }
    }

    [Fact]
    public void MedalShop_GoodsFromTheServerAreBoughtWithMedalsAndRefusedWithout()
    {
        // The medal shop fetch is answered with no refreshes made and the goods of MedalGoods.
        session_.Server.SetReply(21458, new JsonObject { ["refreshTimes"] = 0, ["shopGoods"] = MedalGoods() });
        int coins = KnapsackManager.Instance.GetCoin();
        int diamonds = KnapsackManager.Instance.GetDiamond();
        int buys = session_.Server.Received(21459).Count;
        // Ten medals: enough for the first good at 5, not the second at 50.
        KnapsackManager.Instance.Reward(100005, 10);
        try
        {
            // The HUD's add button by the medal count opens the medal shop.
            GameSession.Click(Front + "TR_Challenge_Add");
            Assert.True(GameSession.RunUntil(() => GameSession.Find(MedalItems) != null), "no goods");
            Assert.Equal("10", GameSession.Text(Medal + "Info_Top_Table/Info_Top_Count"));
            GameObject cheap = GameSession.Find(MedalItems).transform.GetChild(0).gameObject;
            GameObject dear = GameSession.Find(MedalItems).transform.GetChild(1).gameObject;

            // 50 medals asked against 10 held: refused with a tip, nothing spent.
            Assert.True(UICamera.Click(dear));
            Assert.Equal("Not enough medals.", TipText());
            Assert.Equal(diamonds, KnapsackManager.Instance.GetDiamond());

            Assert.True(UICamera.Click(cheap));
            // 10 - 5 leaves 5 medals, and the good's 200 coins are credited.
            Assert.Equal("5", GameSession.Text(Medal + "Info_Top_Table/Info_Top_Count"));
            Assert.Equal(coins + 200, KnapsackManager.Instance.GetCoin());
            Assert.Equal("Coins(Exchanged)", cheap.FindChildDeep("DisableName").GetComponent<UILabel>().text);
            // An exchanged good no longer takes clicks.
            Assert.False(cheap.GetComponent<Collider>().enabled);
            Assert.True(GameSession.RunUntil(() => session_.Server.Received(21459).Count > buys), "the buy was not sent");
            // The buy names the good's id.
            Assert.Equal(1, (int)session_.Server.Received(21459)[buys]["id"]);
        }
        finally
        {
            session_.Server.SetReply(21458, null);
            // Spends every medal left, back to none.
            KnapsackManager.Instance.Cost(100005, KnapsackManager.Instance.GetItemNum(100005));
            KnapsackManager.Instance.Cost(101, KnapsackManager.Instance.GetCoin() - coins);
            Close(Medal);
        }
    }

    [Fact]
    public void MedalShop_ARefreshCostsMoreEachTimeAndIsRefusedWithoutMedals()
    {
        // The confirmation dialog lives under the camera, outside the anchor.
        const string Dlg = "/UI Root/Camera/InfoDlg/";
        // A refresh is answered with the same goods and a cost of one medal.
        session_.Server.SetReply(21460, new JsonObject
        {
            ["shopGoods"] = MedalGoods(), ["costInfo"] = new JsonArray(new JsonObject { ["type"] = 100005, ["num"] = 1 })
        });
        int refreshes = session_.Server.Received(21460).Count;
        // One medal: exactly the first refresh's price.
        KnapsackManager.Instance.Reward(100005, 1);
        try
        {
            GameSession.Click(Front + "TR_Challenge_Add");
            GameSession.Click(Medal + "Info_Top_Refresh_Btn");
            // With no refreshes made the price is 1.
            Assert.Equal("Refresh the goods for 1 medals?", GameSession.Text(Dlg + "info_content_label"));
            GameSession.Click(Dlg + "DlgGrid/info_confirm_btn");
            // The refresh is counted paid when the medal count reaches 0.
            Assert.True(GameSession.RunUntil(() => KnapsackManager.Instance.GetItemNum(100005) == 0), "the refresh was not paid");
            Assert.Equal(refreshes + 1, session_.Server.Received(21460).Count);
            // The refreshed first good shows its price of 5.
            Assert.Equal("5", GameSession.Text(MedalItems + "/MedalShopItem/Normal/NormalCostLabel"));

            GameSession.RunUntil(() => GameSession.Find(Dlg) == null);
            GameSession.Click(Medal + "Info_Top_Refresh_Btn");
            // After one refresh the price is 2.
            Assert.Equal("Refresh the goods for 2 medals?", GameSession.Text(Dlg + "info_content_label"));
            GameSession.Click(Dlg + "DlgGrid/info_confirm_btn");
            // 0 medals against 2: refused.
            Assert.Equal("Not enough medals.", TipText());
            // Nine seconds later still no refresh request beyond the first.
            GameSession.Run(9);
            Assert.Equal(refreshes + 1, session_.Server.Received(21460).Count);
        }
        finally
        {
            session_.Server.SetReply(21460, null);
            KnapsackManager.Instance.Cost(100005, KnapsackManager.Instance.GetItemNum(100005));
            Close(Medal);
        }
    }

    [Fact]
    public void MedalShop_TheRefreshPriceCountsTheRefreshesTheProfileGives()
    {
        const string Dlg = "/UI Root/Camera/InfoDlg/";
        // The shop as MedalManager makes it from a log-in's profile: two refreshes made today.
        JsonObject shopInfo = new JsonObject { ["refreshTimes"] = 2, ["shopGoods"] = MedalGoods() };
        // With refreshTimes 2 the next refresh is the third, priced 3, in line with 1 and then 2
        // above.
        MedalData shop = new MedalData(BJFramework.JsonUtility.ToObject(shopInfo.ToJsonString()));
        try
        {
            // The panel is made straight from this data, with no fetch from the server.
            MedalShopPanelController.Create(shop);
            GameSession.Click(Medal + "Info_Top_Refresh_Btn");
            Assert.Equal("Refresh the goods for 3 medals?", GameSession.Text(Dlg + "info_content_label"));
            // The dialog is closed without confirming, so nothing is spent.
            GameSession.Click(Dlg + "info_close_btn");
        }
        finally
        {
            Close(Medal);
        }
    }

    [Fact]
    public void PrizeClaw_AClawSpendsAShellAndPutsOutThePrize()
    {
        const string Claw = Active + "Info/Info_Panel_3/";
        // Three shells and a hot list of two items; a claw is answered with 50 coins.
        session_.Server.SetReply(21963, new JsonObject { ["num"] = 3, ["hotList"] = new JsonArray(101, 102) });
        session_.Server.SetReply(21965, new JsonObject { ["rewardInfo"] = new JsonArray(new JsonObject { ["type"] = 101, ["num"] = 50 }) });
        int coins = KnapsackManager.Instance.GetCoin();
        try
        {
            // The activity centre tapped: the claw's tab shows its badge once the shells have come.
            GameSession.Tap(BuildingType.Active);
            // The badge shows once the shell count has come and is above zero.
            Assert.True(GameSession.RunUntil(() => GameSession.Find(Active + "Info/Info_BtnGrid/3/Info_Notify") != null), "no badge");
            GameSession.Click(Active + "Info/Info_BtnGrid/3");
            // The first number follows the shells held.
            Assert.Equal("3/1", GameSession.Text(Claw + "Info_Panel_3_Table/Info_Panel_3_NumLabel"));
            // One grid child per hot list entry.
            Assert.Equal(2, GameSession.Find(Claw + "Info_Panel_3_Grid").transform.childCount);

            GameSession.Click(Claw + "Info_Panel_3_Btn");
            Assert.True(GameSession.RunUntil(() => KnapsackManager.Instance.GetCoin() == coins + 50), "no prize");
            // One claw spends one shell: 3 becomes 2.
            Assert.Equal("2/1", GameSession.Text(Claw + "Info_Panel_3_Table/Info_Panel_3_NumLabel"));
            Assert.Single(session_.Server.Received(21965));
            // The claw drops, takes the prize up and puts it out.
            Assert.True(GameSession.RunUntil(() => GameSession.Find(Claw + "Info_Panel_3_OutKnap") != null), "no prize put out");
            // The prize put out shows the icon for item 101, the type of the reward.
            Assert.Equal("knapsack_item_101", GameSession.Find(Claw + "Info_Panel_3_OutKnap/Icon").GetComponent<UISprite>().spriteName);
        }
        finally
        {
            session_.Server.SetReply(21963, null);
            session_.Server.SetReply(21965, null);
            KnapsackManager.Instance.Cost(101, KnapsackManager.Instance.GetCoin() - coins);
            Close(Active);
        }
    }

    [Fact]
    public void PrizeClaw_WithoutShellsTheClawIsRefused()
    {
        const string Claw = Active + "Info/Info_Panel_3/";
        // No shells this time.
        session_.Server.SetReply(21963, new JsonObject { ["num"] = 0, ["hotList"] = new JsonArray(101) });
        int claws = session_.Server.Received(21965).Count;
        try
        {
            GameSession.Tap(BuildingType.Active);
            GameSession.Click(Active + "Info/Info_BtnGrid/3");
            Assert.True(GameSession.RunUntil(() => GameSession.Find(Claw + "Info_Panel_3_Btn") != null), "the claw did not open");
            // With no shells the tab shows no badge.
            Assert.Null(GameSession.Find(Active + "Info/Info_BtnGrid/3/Info_Notify"));
            GameSession.Click(Claw + "Info_Panel_3_Btn");
            Assert.Equal("Not enough shells.", TipText());
            // Nine seconds later no claw request has gone out.
            GameSession.Run(9);
            Assert.Equal(claws, session_.Server.Received(21965).Count);
        }
        finally
        {
            session_.Server.SetReply(21963, null);
            Close(Active);
        }
    }

    /// <summary>The medal shop's goods, as the server sends them on a fetch or a refresh.</summary>
    private static JsonArray MedalGoods()
    {
        // Id 1 costs 5 medals for 200 of item 101; id 2 costs 50 medals for 10 of item 102.
        return new JsonArray(
            new JsonObject { ["id"] = 1, ["isBuy"] = 0, ["price"] = 5, ["type"] = 101, ["num"] = 200 },
            new JsonObject { ["id"] = 2, ["isBuy"] = 0, ["price"] = 50, ["type"] = 102, ["num"] = 10 });
    }

    /// <summary>The HUD's diamond button, once the goods list has come.</summary>
    private static void OpenShop()
    {
        // The shop is opened only once its goods are loaded, so its rows exist when tests read
        // them.
        WaitForGoods();
        GameSession.Click(Front + "TR_Diamond_Add");
        GameSession.Run(0.1f);
    }

    private static void WaitForGoods()
    {
        bool loaded = false;
        // Each poll asks ShopManager for the goods with a callback that sets the captured flag;
        // the poll returns true once a callback has run.
        Assert.True(GameSession.RunUntil(() => { ShopManager.Instance.GetGoodInfo(0, goods => loaded = true); return loaded; }), "no goods");
    }

    /// <summary>The text of the latest weak tip.</summary>
    private static string TipText()
    {
        // A tenth of a second lets a tip from the last click appear.
        GameSession.Run(0.1f);
        UILabel label = null;
        // Keeps the last label found named weaktip_text_label, or null if there is none.
        foreach (UILabel l in UnityEngine.Object.FindObjectsOfType<UILabel>())
        {
            if (l.name == "weaktip_text_label")
            {
                label = l;
            }
        }
        return label == null ? null : label.text;
    }

    /// <summary>
    /// Closes what a test opened, as its close button does, and waits until it is gone, not just
    /// hidden (a failed test may leave it blocked).
    /// </summary>
    private static void Close(string panel)
    {
        // The panel's root, its path without the trailing slash; Click returns false when there is
        // no close button, and then nothing is awaited.
        GameObject root = GameSession.Find(panel.TrimEnd('/'));
        if (root != null && UICamera.Click(GameSession.Find(panel + "CloseBtn")))
        {
            // Unity's equality makes a destroyed object compare equal to null, so the captured
            // reference serves as the check that the panel is gone.
            GameSession.RunUntil(() => root == null);
        }
        // The HUD's counters roll to a changed count over frames.
        GameSession.RunUntil(() => GameSession.Text(Front + "TR_Coin_Number") == KnapsackManager.Instance.GetCoin().ToString()
            && GameSession.Text(Front + "TR_Diamond_Number") == KnapsackManager.Instance.GetDiamond().ToString()
            && GameSession.Text(Front + "TR_Challenge_Number") == KnapsackManager.Instance.GetItemNum(100005).ToString());
    }
}
