using System;
using Base;
using UnityEngine;
using Xunit;

/// <summary>
/// The trade port and its ship orders, the exchange market, the trade island, the world map and
/// the airship challenge, driven in the logged-in game.
/// </summary>
[Collection("Game")]
public class TradeTests
{
    private const string Buy = GameSession.Anchor + "ResListPanel/";
    private const string Trade = GameSession.Anchor + "TradePanel/";
    private const string Ships = GameSession.Anchor + "TradeShipPanel/";
    private const string Dlg = "/UI Root/Camera/InfoDlg/";
    private readonly GameSession game_;

    public TradeTests(GameSession game)
    {
        game_ = game;
        Assert.True(GameSession.RunUntil(() => CloudAnimationController.Instance == null), "the clouds did not open");
    }

    private static void WaitFor(string path)
    {
        Assert.True(GameSession.RunUntil(() => GameSession.Find(path) != null), "not shown: " + path);
    }

    private static void WaitGone(string path)
    {
        Assert.True(GameSession.RunUntil(() => GameSession.Find(path) == null), "still shown: " + path);
    }

    /// <summary>The pointer pressed on the building's collider and let go.</summary>
    private static void Tap(Building b)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(b.GetComponent<Collider>().bounds.center);
        Input.PressMouse(0);
        GameSession.Run(0.05f);
        Input.ReleaseMouse(0);
        GameSession.Run(0.1f);
    }

    private static TradePortBuildingData Port(int id, out Building b)
    {
        b = BuildingManager.Instance.GetBuildingByID(id);
        return (TradePortBuildingData)b.data;
    }

    /// <summary>The player holds just what the cost asks, short of one of its first item when asked.</summary>
    private static void Hold(CostInfo cost, bool shortOfOne)
    {
        foreach (KnapsackItem item in cost.GetItems())
        {
            int want = item.GetNum() - (shortOfOne && item == cost.GetItems()[0] ? 1 : 0);
            KnapsackManager.Instance.Reward(item.GetItemType(), want - KnapsackManager.Instance.GetItemNum(item.GetItemType()));
        }
    }

    /// <summary>The counts of the player's coins, diamonds, crops and experience, to give back.</summary>
    private static readonly int[] Kept = { 101, 102, 1001, 2001, 100003 };

    private static int[] Bag()
    {
        return Array.ConvertAll(Kept, t => KnapsackManager.Instance.GetItemNum(t));
    }

    private static void GiveBack(int[] bag)
    {
        for (int i = 0; i < Kept.Length; i++)
        {
            KnapsackManager.Instance.Reward(Kept[i], bag[i] - KnapsackManager.Instance.GetItemNum(Kept[i]));
        }
    }

    /// <summary>The page of the ship panel that shows the ship, once its flip has ended.</summary>
    private static Transform ShipPage(int shipId)
    {
        Assert.True(GameSession.RunUntil(() => TradeShipPanelController.Instance.TurnEnable()), "the page did not turn");
        foreach (Transform page in GameSession.Find(Ships + "Pages").transform)
        {
            if (page.Find("NameLabel").GetComponent<UILabel>().text == "ship_item_" + shipId)
            {
                return page;
            }
        }
        throw new InvalidOperationException("no page of ship " + shipId);
    }

    [Fact]
    public void TradePortBoughtThenAShipBuiltFinishedForDiamondsAndSentOutWithItsOrder()
    {
        Building b;
        TradePortBuildingData port = Port(10, out b);
        int[] bag = Bag();
        int coins = KnapsackManager.Instance.GetCoin(), diamonds = KnapsackManager.Instance.GetDiamond();
        Assert.Equal(TradePortState.Locked, port.CurrentState);
        try
        {
            Tap(b);
            WaitFor(Buy + "ConfirmBtn");
            Assert.Equal("open_trade_port", GameSession.Text(Buy + "Title"));
            Assert.Equal("200", GameSession.Text(Buy + "ResGrid/00/NumLabel"));
            GameSession.Click(Buy + "ConfirmBtn");
            Assert.True(GameSession.RunUntil(() => port.CurrentState == TradePortState.Free), "the port was not bought");
            Assert.Equal(coins - 200, KnapsackManager.Instance.GetCoin());

            // The shipyard: ship 1 is built for 100 coins.
            Tap(b);
            WaitFor(Ships + "Pages");
            UICamera.Click(ShipPage(1).Find("BuildBtn").gameObject);
            Assert.True(GameSession.RunUntil(() => port.CurrentState == TradePortState.CreateShip), "the ship was not laid down");
            WaitGone(Ships + "Pages");
            Assert.Equal(coins - 300, KnapsackManager.Instance.GetCoin());
            Assert.Equal(1, port.ShipInfo.ShipId);

            // Its ten minutes are paid off in diamonds; the ship comes with three trips and an order.
            Tap(b);
            WaitFor(Buy + "ConfirmBtn");
            Assert.Equal("trade_ship_create_imme", GameSession.Text(Buy + "Title"));
            int price = int.Parse(GameSession.Text(Buy + "ResGrid/00/NumLabel"));
            GameSession.Click(Buy + "ConfirmBtn");
            Assert.True(GameSession.RunUntil(() => port.CurrentState == TradePortState.Standby), "the ship was not finished");
            Assert.Equal(diamonds - price, KnapsackManager.Instance.GetDiamond());
            CostInfo order = port.TradeInfo.Cost;
            KnapsackItem first = order.GetItems()[0];
            int gain = port.TradeInfo.Reward.GetItem(101).GetNum();

            // The order, its goods held, is delivered: the ship sets out with one trip fewer.
            Hold(order, false);
            Tap(b);
            WaitFor(Trade + "DeliverBtn");
            Assert.Equal("3", GameSession.Text(Trade + "Transport_Num_Value"));
            Assert.Equal(first.GetNum() + "/" + first.GetNum(), GameSession.Text(Trade + "Cost_Grid/00/NumLabel"));
            GameSession.Click(Trade + "DeliverBtn");
            Assert.True(GameSession.RunUntil(() => port.CurrentState == TradePortState.Trading), "the ship did not set out");
            WaitGone(Trade + "DeliverBtn");
            foreach (KnapsackItem item in order.GetItems())
            {
                Assert.Equal(0, KnapsackManager.Instance.GetItemNum(item.GetItemType()));
            }
            Assert.Equal(coins - 300 + gain, KnapsackManager.Instance.GetCoin());
            Assert.Equal(2, port.ShipInfo.Count);
            Assert.NotSame(order, port.TradeInfo.Cost);
        }
        finally
        {
            GiveBack(bag);
        }
    }

    [Fact]
    public void TradePort_ADeliveryShortOfCropsOffersThemForDiamondsAndTheShipStays()
    {
        Building b;
        TradePortBuildingData port = Port(12, out b);
        int[] bag = Bag();
        KnapsackItem first = port.TradeInfo.Cost.GetItems()[0];
        Hold(port.TradeInfo.Cost, true);
        try
        {
            Tap(b);
            WaitFor(Trade + "DeliverBtn");
            Assert.Equal((first.GetNum() - 1) + "/" + first.GetNum(), GameSession.Text(Trade + "Cost_Grid/00/NumLabel"));
            GameSession.Click(Trade + "DeliverBtn");
            WaitFor(Buy + "ConfirmBtn");
            // The one crop short, priced in diamonds.
            Assert.Equal("lack_res_title", GameSession.Text(Buy + "Title"));
            Assert.Equal("1", GameSession.Text(Buy + "ResGrid/00/NumLabel"));
            GameSession.Run(2);
            Assert.Equal(TradePortState.Standby, port.CurrentState);
            Assert.Equal(3, port.ShipInfo.Count);
            Assert.Equal(first.GetNum() - 1, KnapsackManager.Instance.GetItemNum(first.GetItemType()));
            Assert.NotNull(GameSession.Find(Trade + "DeliverBtn"));
            GameSession.Click(GameSession.Anchor + "MaskPanel/Mask");
            WaitGone(Buy + "ConfirmBtn");
            GameSession.Click(Trade + "CloseBtn");
            WaitGone(Trade + "DeliverBtn");
        }
        finally
        {
            GiveBack(bag);
        }
    }

    [Fact]
    public void TradePort_AClearedOrderWaitsForItsRefreshOrIsRenewedAtOnceForDiamonds()
    {
        Building b;
        TradePortBuildingData port = Port(12, out b);
        int[] bag = Bag();
        int diamonds = KnapsackManager.Instance.GetDiamond();
        try
        {
            Tap(b);
            WaitFor(Trade + "RefreshBtn");
            GameSession.Click(Trade + "RefreshBtn");
            Assert.True(GameSession.RunUntil(() => port.CurrentState == TradePortState.RefreshTradeOrder), "the order was not cleared");
            // The panel turns to the countdown of the next order and its price.
            WaitFor(Trade + "ClearCdBtn");
            Assert.Null(GameSession.Find(Trade + "Cost_Grid"));
            Assert.Null(GameSession.Find(Trade + "RefreshBtn"));
            Assert.Matches("^(01:00:00|00:59:[0-9][0-9])$", GameSession.Text(Trade + "RefreshTimeLabel"));
            GameSession.Click(Trade + "ClearCdBtn");
            WaitFor(Buy + "ConfirmBtn");
            Assert.Equal("trade_refresh_order", GameSession.Text(Buy + "Title"));
            int price = int.Parse(GameSession.Text(Buy + "ResGrid/00/NumLabel"));
            Assert.True(price > 0);
            GameSession.Click(Buy + "ConfirmBtn");
            Assert.True(GameSession.RunUntil(() => port.CurrentState == TradePortState.Standby), "no new order");
            Assert.Equal(diamonds - price, KnapsackManager.Instance.GetDiamond());
            Assert.NotEmpty(port.TradeInfo.Cost.GetItems());
            WaitFor(Trade + "Cost_Grid/00");
            Assert.Null(GameSession.Find(Trade + "ClearCdBtn"));
            GameSession.Click(Trade + "CloseBtn");
            WaitGone(Trade + "DeliverBtn");
        }
        finally
        {
            GiveBack(bag);
        }
    }

    [Fact]
    public void TradePort_AShipAboveThePlayersLevelIsLockedAndRebuildingTheSameShipAsksFirst()
    {
        Building b;
        TradePortBuildingData port = Port(12, out b);
        int coins = KnapsackManager.Instance.GetCoin();
        Tap(b);
        WaitFor(Trade + "ChangeBtn");
        GameSession.Click(Trade + "ChangeBtn");
        WaitGone(Trade + "ChangeBtn");
        ShipPage(1);
        GameSession.Click(Ships + "R_Btn");
        Transform page = ShipPage(2);
        Assert.False(page.Find("BuildBtn").gameObject.activeSelf);
        Assert.True(page.Find("LockBtn").gameObject.activeSelf);
        Assert.Null(GameSession.Find(Ships + "R_Btn"));

        GameSession.Click(Ships + "L_Btn");
        UICamera.Click(ShipPage(1).Find("BuildBtn").gameObject);
        WaitFor(Dlg + "info_content_label");
        Assert.Equal("build_ship_cover", GameSession.Text(Dlg + "info_content_label"));
        GameSession.Click(Dlg + "info_close_btn");
        WaitGone(Dlg + "info_content_label");
        GameSession.Click(Ships + "CloseBtn");
        WaitGone(Ships + "Pages");
        Assert.Equal(coins, KnapsackManager.Instance.GetCoin());
        Assert.Equal(3, port.ShipInfo.Count);
        Assert.Equal(TradePortState.Standby, port.CurrentState);
    }
}
