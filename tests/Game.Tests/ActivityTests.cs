using System;
using Base;
using UnityEngine;
using Xunit;
using static GameSession;

/// <summary>
/// The activities in the logged-in game: the festival, the fund, the log-in rewards and the online
/// gift. The activity screen opens from the activity centre's tap and the HUD's tips.
/// </summary>
[Collection("Game")]
public class ActivityTests
{
    private const string Active = GameSession.Anchor + "ActivePanel/";
    private const string Festival = Active + "Info/Info_Panel_5/";
    private const string Exchange = GameSession.Anchor + "FestivalExchangePanel/";
    private const string Shop = GameSession.Anchor + "ShopPanel/";
    private readonly GameSession game_;

    public ActivityTests(GameSession game)
    {
        game_ = game;
        Assert.True(GameSession.RunUntil(() => CloudAnimationController.Instance == null), "the clouds did not open");
    }

    private static void Close(string panel)
    {
        if (Shown(panel + "CloseBtn"))
        {
            GameSession.Click(panel + "CloseBtn");
        }
        Assert.True(GameSession.RunUntil(() => !Shown(panel.TrimEnd('/'))), "still shown: " + panel);
    }

    /// <summary>
    /// Runs frames with the game's clock the given seconds ahead, as if that time had passed; set
    /// again each frame, since every server reply sets the clock back to the server's time.
    /// </summary>
    private static bool Ahead(long seconds, Func<bool> done, int frames = 600)
    {
        return GameSession.RunUntil(() =>
        {
            GameManager.GetInstance().SetCurrentTime(DateTimeOffset.UtcNow.ToUnixTimeSeconds() + seconds);
            return done();
        }, frames);
    }

    /// <summary>Where the building's top is on the screen: a small one's middle may stand behind a bigger one.</summary>
    private static Vector3 Top(Building b)
    {
        Bounds bounds = b.GetComponent<Collider>().bounds;
        return Camera.main.WorldToScreenPoint(bounds.center + new Vector3(0, bounds.extents.y, 0));
    }

    /// <summary>The pointer pressed on the building's top and let go, the clock the given seconds ahead.</summary>
    private static void Tap(Building b, long ahead = 0)
    {
        Input.mousePosition = Top(b);
        Input.PressMouse(0);
        Ahead(ahead, () => false, 1);
        Input.ReleaseMouse(0);
        Ahead(ahead, () => false, 2);
    }

    /// <summary>The festival's times as the server pushes them (message 15), from now.</summary>
    private static void PushFestival(long begin, long end)
    {
        long now = GameManager.GetInstance().GetCurrentTime();
        new SocketNetCommand(20007, json => { }).Response("{\"sc\":0,\"msg\":[{\"type\":15,\"eventId\":101,\"beginTime\":"
            + (now + begin) + ",\"endTime\":" + (now + end) + "}]}");
    }

    /// <summary>A child of the festival's index-th good.</summary>
    private static GameObject Good(int index, string child)
    {
        return GameSession.Find(Festival + "Info_Panel_left/Info_Panel_5_Grid").transform.GetChild(index).gameObject.FindChildDeep(child);
    }

    [Fact]
    public void FestivalGoodsBoughtWithExchangedTokensWinTheFestivalHouse()
    {
        int lanterns = KnapsackManager.Instance.GetItemNum(7001);
        KnapsackManager.Instance.Reward(7001, 25);
        // A day, three hours and four minutes (and a little) left.
        PushFestival(-3600, 86400 + 3 * 3600 + 4 * 60 + 30);
        try
        {
            GameSession.Tap(BuildingType.Active);
            GameSession.Click(Active + "Info/Info_BtnGrid/101");
            WaitFor(Festival + "Info_Panel_right/Info_Panel_5_GetBtn");
            Assert.Equal("Ribbon", Good(0, "ResName").GetComponent<UILabel>().text);
            Assert.Equal("3", Good(1, "CostNum").GetComponent<UILabel>().text);
            Assert.Equal("0", GameSession.Text(Festival + "Info_Panel_left/Info_Panel_5_ResNum"));
            Assert.Equal("01", GameSession.Text(Festival + "Info_Panel_right/Info_Panel_5_D"));
            Assert.Equal("03", GameSession.Text(Festival + "Info_Panel_right/Info_Panel_5_H"));
            Assert.Equal("04", GameSession.Text(Festival + "Info_Panel_right/Info_Panel_5_M"));
            Assert.False(GameSession.Find(Festival + "Info_Panel_right/Info_Panel_5_GetBtn").GetComponent<UIButton>().isEnabled);

            // Five lanterns make a token: five exchanges take all 25.
            GameSession.Click(Festival + "Info_Panel_left/Info_Panel_5_ExchangeBtn");
            WaitFor(Exchange + "AddBtn");
            Assert.Equal("25", GameSession.Text(Exchange + "Knap_Top_Num"));
            for (int i = 0; i < 4; i++)
            {
                GameSession.Click(Exchange + "AddBtn");
            }
            Assert.Equal("25", GameSession.Text(Exchange + "Knap_L_Num"));
            Assert.False(GameSession.Find(Exchange + "AddBtn").GetComponent<UIButton>().isEnabled);
            GameSession.Click(Exchange + "ExchangeBtn");
            Assert.Equal(5, KnapsackManager.Instance.GetItemNum(7002));
            Assert.Equal(lanterns, KnapsackManager.Instance.GetItemNum(7001));
            Assert.Equal("0", GameSession.Text(Exchange + "Knap_Top_Num"));
            Close(Exchange);
            Assert.Equal("5", GameSession.Text(Festival + "Info_Panel_left/Info_Panel_5_ResNum"));

            // Each good is bought for tokens; the house is then claimed for the goods.
            Assert.True(UICamera.Click(Good(0, "Btn")));
            Assert.True(UICamera.Click(Good(1, "Btn")));
            Assert.Equal(0, KnapsackManager.Instance.GetItemNum(7002));
            Assert.False(Good(0, "Btn").activeSelf);
            Assert.True(GameSession.Find(Festival + "Info_Panel_right/Info_Panel_5_GetBtn").GetComponent<UIButton>().isEnabled);
            GameSession.Click(Festival + "Info_Panel_right/Info_Panel_5_GetBtn");
            Assert.Equal(1, BuildingManager.Instance.GetCollectNumByConfigId(3019));
            Assert.Equal(0, KnapsackManager.Instance.GetItemNum(7003));
            Assert.Equal(0, KnapsackManager.Instance.GetItemNum(7004));
            WaitFor(Festival + "Info_Panel_final/Info_final_Panel_5_Build_Desc2");
            Assert.Equal("Festival house claimed", GameSession.Text(Festival + "Info_Panel_final/Info_final_Panel_5_Build_Desc2"));
            Assert.True(GameSession.RunUntil(() => game_.Server.Received(23102).Count == 1));
        }
        finally
        {
            BuildingManager.Instance.ChangeCollectDict(3019, -BuildingManager.Instance.GetCollectNumByConfigId(3019));
            Close(Active);
            PushFestival(-7200, -3600);
        }
    }

    [Fact]
    public void FestivalShowsOnlyInItsTimeAndAGoodIsRefusedWithTooFewTokens()
    {
        const string Tip = GameSession.Anchor + "MainPanel/FrontPanel/TLGrid/2";
        try
        {
            // Not begun: no festival tip on the HUD, no festival tab.
            PushFestival(3600, 7200);
            Assert.False(Shown(Tip));
            GameSession.Tap(BuildingType.Active);
            WaitFor(Active + "Info/Info_BtnGrid/1");
            Assert.False(Shown(Active + "Info/Info_BtnGrid/101"));
            Close(Active);

            // Running, with one token where the bell costs three: the HUD's tip opens the festival,
            // whose bell offers the shortfall and is not bought.
            PushFestival(-60, 3600);
            KnapsackManager.Instance.Reward(7002, 1);
            GameSession.Click(Tip);
            WaitFor(Festival + "Info_Panel_right/Info_Panel_5_GetBtn");
            Assert.True(UICamera.Click(Good(1, "Btn")));
            WaitFor(GameSession.Anchor + "ResListPanel/ConfirmBtn");
            Assert.Equal(0, KnapsackManager.Instance.GetItemNum(7004));
            Assert.Equal(1, KnapsackManager.Instance.GetItemNum(7002));
            GameSession.Find(GameSession.Anchor + "ResListPanel").GetComponent<UIComponent>().End();
        }
        finally
        {
            KnapsackManager.Instance.Cost(7002, KnapsackManager.Instance.GetItemNum(7002));
            Close(GameSession.Anchor + "ResListPanel/");
            Close(Active);
            PushFestival(-7200, -3600);
            Assert.False(Shown(Tip));
        }
    }

    [Fact]
    public void FundBoughtPaysEachReachedLevelOnce()
    {
        const string Fund = Active + "Info/Info_Panel_2/";
        const string Rows = Fund + "Info_Panel_2_SV/Info_Panel_2_Grid/";
        int diamonds = KnapsackManager.Instance.GetDiamond();
        int orders = game_.Server.Received(302).Count;
        bool loaded = false;
        Assert.True(GameSession.RunUntil(() => { ShopManager.Instance.GetGoodInfo(4, goods => loaded = true); return loaded; }), "no goods");
        try
        {
            // An order of diamonds first, which billing answers unpaid.
            GameSession.Click(GameSession.Anchor + "MainPanel/FrontPanel/TR_Diamond_Add");
            WaitFor(Shop + "BuyDiamond/BuyDiamond_ScrollView/BuyDiamond_Grid/00");
            GameSession.Click(Shop + "BuyDiamond/BuyDiamond_ScrollView/BuyDiamond_Grid/00");
            Assert.True(GameSession.RunUntil(() => game_.Server.Received(302).Count > orders && !ShopManager.Instance.isPaying), "the diamonds' order did not end");
            orders++;
            Close(Shop);

            GameSession.Tap(BuildingType.Active);
            GameSession.Click(Active + "Info/Info_BtnGrid/2");
            WaitFor(Rows + "5/FundGetGrayBtn");
            Assert.Equal("30 diamonds back in all", GameSession.Text(Fund + "Info_Panel_2_Title2"));
            // Not bought: no level pays.
            Assert.False(Shown(Rows + "1/FundGetBtn"));
            Assert.True(Shown(Rows + "1/FundGetGrayBtn"));

            // The fund is a shop good: its order is sent, and billing answers unpaid.
            GameSession.Click(Fund + "Info_Panel_2_BuyBtn");
            Assert.True(GameSession.RunUntil(() => game_.Server.Received(302).Count > orders), "no order");
            Assert.Equal(5, (int)game_.Server.Received(302)[orders]["goodId"]);
            Assert.True(GameSession.RunUntil(() => !ShopManager.Instance.isPaying), "the order did not end");
            Assert.True(Shown(Fund + "Info_Panel_2_BuyBtn"));

            // Ordered through a store's SDK and paid (the server's message 16), the fund is recorded by its
            // own order's success, not by one an unpaid order left: the reached level pays once, the next waits.
            PlatformMetaData.Instance.IsThirdSdk = true;
            GameSession.Click(Fund + "Info_Panel_2_BuyBtn");
            Assert.True(GameSession.RunUntil(() => game_.Server.Received(302).Count > orders + 1), "no paid order");
            GameSession.Run(1);
            game_.Push("{\"type\":16,\"goodId\":5}");
            Assert.False(Shown(Fund + "Info_Panel_2_BuyBtn"));
            Assert.Null(GameSession.Find(GameSession.Anchor + "ShopBuySuccessPanel"));
            GameSession.Click(Rows + "1/FundGetBtn");
            Assert.Equal(diamonds + 10, KnapsackManager.Instance.GetDiamond());
            Assert.False(Shown(Rows + "1/FundGetBtn"));
            Assert.True(GameSession.Find(Rows + "1/FundGetFinish").GetComponent<UISprite>().enabled);
            Assert.True(Shown(Rows + "5/FundGetGrayBtn"));
            Assert.True(GameSession.RunUntil(() => game_.Server.Received(21966).Count == 1), "the claim did not reach the server");
            Assert.Equal(1, (int)game_.Server.Received(21966)[0]["level"]);
        }
        finally
        {
            PlatformMetaData.Instance.IsThirdSdk = false;
            if (ShopManager.Instance.isPaying)
            {
                ShopManager.Instance.CanelPay();
            }
            KnapsackManager.Instance.Cost(102, KnapsackManager.Instance.GetDiamond() - diamonds);
            Close(Shop);
            Close(Active);
        }
    }

    [Fact]
    public void LoginRewardOfTheDayIsClaimedOnceAndLaterDaysWait()
    {
        const string Rows = Active + "Info/Info_Panel_1/Info_Panel_1_SV/Info_Panel_1_Grid";
        const string Tip = GameSession.Anchor + "MainPanel/FrontPanel/TLGrid/1";
        int coins = KnapsackManager.Instance.GetCoin();
        Assert.True(Shown(Tip));
        try
        {
            // The log-in tip opens the screen on its first page, the log-in week.
            GameSession.Click(Tip);
            WaitFor(Rows);
            Transform rows = GameSession.Find(Rows).transform;
            Assert.Equal("Log in 3 days for rewards", GameSession.Text(Active + "Info/Info_Panel_1/Info_Panel_1_Title"));
            GameObject day1 = rows.GetChild(0).gameObject, day2 = rows.GetChild(1).gameObject;
            Assert.Equal("Day 1", day1.FindChildDeep("LoginLabel").GetComponent<UILabel>().text);
            Assert.False(day2.FindChildDeep("LoginGetBtn").activeSelf);
            Assert.Equal("1 days left", day2.FindChildDeep("TimeLabel").GetComponent<UILabel>().text);

            Assert.True(UICamera.Click(day1.FindChildDeep("LoginGetBtn")));
            Assert.Equal(coins + 50, KnapsackManager.Instance.GetCoin());
            Assert.False(day1.FindChildDeep("LoginGetBtn").activeSelf);
            Assert.True(day1.FindChildDeep("LoginGetFinish").GetComponent<UISprite>().enabled);
            // Nothing left to claim today: the main screen's log-in tip goes.
            Assert.False(Shown(Tip));
            Assert.True(GameSession.RunUntil(() => game_.Server.Received(21962).Count == 1), "the claim did not reach the server");
            Assert.Equal(1, (int)game_.Server.Received(21962)[0]["id"]);
        }
        finally
        {
            KnapsackManager.Instance.Cost(101, KnapsackManager.Instance.GetCoin() - coins);
            Close(Active);
        }
    }

    [Fact]
    public void OnlineGiftWaitsItsTimeThenPaysAndTheNextStarts()
    {
        const string Tip = GameSession.Anchor + "MainPanel/FrontPanel/TLGrid/0/";
        const string Gift = GameSession.Anchor + "OnlineGiftPanel/";
        int coins = KnapsackManager.Instance.GetCoin();
        try
        {
            GameSession.Click(Tip.TrimEnd('/'));
            WaitFor(Gift + "noRewardBtn");
            Assert.False(Shown(Gift + "hasRewardBtn"));
            Assert.StartsWith("00:0", GameSession.Text(Gift + "CountTime"));
            Assert.Equal("X20", GameSession.Text(Gift + "RewardGrid/00/NumLabel"));

            // Five minutes on, the gift is ready on the screen and on the main screen's tip.
            Assert.True(Ahead(300, () => Shown(Gift + "hasRewardBtn") && Shown(Tip + "Effect")), "the gift is not ready");
            GameSession.Click(Gift + "hasRewardBtn");
            Assert.Equal(coins + 20, KnapsackManager.Instance.GetCoin());
            Assert.True(GameSession.RunUntil(() => !Shown(Gift.TrimEnd('/'))), "the gift screen did not close");
            // The next gift counts its fifteen minutes.
            Assert.Equal(2, OnlineGiftManager.Instance.GetOnlineGiftData().nextId);
            Assert.True(GameSession.RunUntil(() => Shown(Tip + "TimeLabel")));
            Assert.StartsWith("00:1", GameSession.Text(Tip + "TimeLabel"));
            Assert.True(GameSession.RunUntil(() => game_.Server.Received(22004).Count == 1), "the claim did not reach the server");
            Assert.Equal(1, (int)game_.Server.Received(22004)[0]["id"]);
        }
        finally
        {
            GameManager.GetInstance().SetCurrentTime(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            KnapsackManager.Instance.Cost(101, KnapsackManager.Instance.GetCoin() - coins);
            Close(Gift);
        }
    }

    [Fact]
    public void FestivalHousePaysItsRewardThenWaitsItsHour()
    {
        const string Build = GameSession.Anchor + "CreateBuildingPanel/";
        const string Tools = GameSession.Anchor + "MainPanel/CheckTools/CheckGrid/";
        const string Tip = GameSession.Anchor + "MainPanel/HudItem/building_3019/building_3019_FestivalTip/";
        int coins = KnapsackManager.Instance.GetCoin();
        // The house in store, as the festival's claim leaves it; placed from the build screen's decorations.
        BuildingManager.Instance.ChangeCollectDict(3019, 1);
        GameSession.Click(GameSession.Anchor + "MainPanel/FrontPanel/BRGrid/101");
        GameSession.Click(Build + "Info_Btn3");
        GameSession.Click(Build + "Info_CardScrollView/Info_CardScrollView_Grid/3019");
        WaitFor(Tools + "CheckToolsCheck");
        GameSession.Click(Tools + "CheckToolsCheck");
        GameSession.Click(GameSession.Anchor + "MaskPanel/Mask");
        Assert.True(GameSession.RunUntil(() => CreateBuildingPanelController.Instance == null), "the build screen did not close");
        Building house = BuildingManager.Instance.GetBuildingsByConfigId(3019)[0];
        try
        {
            Assert.Equal(0, BuildingManager.Instance.GetCollectNumByConfigId(3019));
            // A new house has its reward ready on its tip (a tap within 50 ms of placing counts as a long press).
            WaitFor(Tip + "MidPanel_Res");
            GameSession.Run(1f);
            GameSession.Click(Tip + "MidPanel_Res");
            Assert.Equal(coins + 30, KnapsackManager.Instance.GetCoin());
            Assert.True(GameSession.RunUntil(() => Shown(Tip + "Time")));
            // The hour counts down from the claim (some seconds may have gone by when it shows, and under the hour it reads m:ss).
            Assert.Matches("^(1:00:00|59:[0-5][0-9])$", GameSession.Text(Tip + "Time"));

            // Within the hour a tap pays nothing; an hour on it pays again.
            Tap(house, 1800);
            Assert.Equal(coins + 30, KnapsackManager.Instance.GetCoin());
            Tap(house, 3600);
            Assert.Equal(coins + 60, KnapsackManager.Instance.GetCoin());
            Assert.True(GameSession.RunUntil(() => game_.Server.Received(23104).Count == 2), "the claims did not reach the server");
            Assert.Equal(house.ID, (int)game_.Server.Received(23104)[0]["buildId"]);
        }
        finally
        {
            GameManager.GetInstance().SetCurrentTime(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            // Back to store: a long press, the edit tool, then the store button.
            Input.mousePosition = Top(house);
            Input.PressMouse(0);
            GameSession.Run(1.3f);
            Input.ReleaseMouse(0);
            GameSession.Run(0.1f);
            GameSession.Click(GameSession.Anchor + "MainPanel/EditorTool/EditorToolX");
            WaitFor(Tools + "CheckToolsRollback");
            GameSession.Click(Tools + "CheckToolsRollback");
            Assert.True(GameSession.RunUntil(() => BuildingManager.Instance.GetCollectNumByConfigId(3019) == 1), "the house did not go back to store");
            BuildingManager.Instance.ChangeCollectDict(3019, -1);
            KnapsackManager.Instance.Cost(101, KnapsackManager.Instance.GetCoin() - coins);
        }
    }
}
