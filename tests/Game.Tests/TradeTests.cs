/*
 * Drives the logged-in game through clicks and taps and checks the trade port, the exchange
 * market, the trade island, the world map and the airship, using the session's server: SetReply
 * sets its answer to a message number, Received reads back what the game sent, and Push hands the
 * game a server notice. The GameSession fixture and the player's holdings are shared by every test
 * in the "Game" collection, so each test that changes holdings takes a snapshot with Bag first and
 * restores it with GiveBack in its finally block. Tests at sea enter through EnterThePacific and
 * leave through GoHome, which also clears the two replies that entering set. Replies a test sets
 * for itself are reset to null in its finally block, so the next test gets the session's default
 * answers. Helpers such as Hold, Slot and ShipPage set holdings or find the UI objects the steps
 * act on.
 */
using System;
using System.Text.Json.Nodes;
using Base;
using UnityEngine;
using Xunit;
using static GameSession;

/// <summary>
/// The trade port and its ship orders, the exchange market, the trade island, the world map and
/// the airship challenge, driven in the logged-in game.
/// </summary>
[Collection("Game")]
public class TradeTests
{
    /// <summary>
    /// Buy is the price-asking panel with a title, a ResGrid and a ConfirmBtn. The tests below meet
    /// it for buying the port, finishing a ship, goods that are short, a new order, taking goods
    /// off sale, unlocking, and buying another player's order.
    /// </summary>
    private const string Buy = GameSession.Anchor + "ResListPanel/";
    private const string Trade = GameSession.Anchor + "TradePanel/";
    private const string Ships = GameSession.Anchor + "TradeShipPanel/";
    /// <summary>
    /// An absolute path under the UI camera rather than under GameSession.Anchor, because the info
    /// dialog does not sit under the anchor.
    /// </summary>
    private const string Dlg = "/UI Root/Camera/InfoDlg/";
    private const string Exchange = GameSession.Anchor + "ExchangePanel/";
    private const string Putaway = GameSession.Anchor + "PutawayPanel/";
    /// <summary>
    /// Kept for Push and Server. The static GameSession helpers do not need it.
    /// </summary>
    private readonly GameSession game_;

    public TradeTests(GameSession game)
    {
        game_ = game;
        // Each test starts only after the cloud transition object is gone, so taps reach the game
        // and not the clouds.
        Assert.True(GameSession.RunUntil(() => CloudAnimationController.Instance == null), "the clouds did not open");
    }

    /// <summary>As GameSession.Click, for an object found under a list rather than by its path.</summary>
    private static void Click(Transform t)
    {
        // UICamera.Click returns false when the object cannot take the click. Asserting it makes a
        // hidden or disabled button fail the test here rather than at a later check.
        Assert.True(UICamera.Click(t.gameObject), "the click did not reach " + t.name);
        // One tenth of a second of game time lets the click's handler and its UI update run before
        // the next step reads the screen.
        GameSession.Run(0.1f);
    }

    private static TradePortBuildingData Port(int id, out Building b)
    {
        // Id 10 is the locked port that the first test buys, and id 12 is the port that already
        // stands by with a ship. The cast expects the building's data to be a
        // TradePortBuildingData.
        b = BuildingManager.Instance.GetBuildingByID(id);
        return (TradePortBuildingData)b.data;
    }

    /// <summary>The player holds just what the cost asks, short of one of its first item when asked.</summary>
    private static void Hold(CostInfo cost, bool shortOfOne)
    {
        // Each item is brought to an exact count by rewarding the difference, which is negative
        // when more is already held. For example, an order of 6 of an item with 9 held and
        // shortOfOne set, where that item is the first, gives want 5 and Reward(type, -4).
        foreach (KnapsackItem item in cost.GetItems())
        {
            // The shortfall goes only on the cost's first item, so the delivery panel's first cell
            // shows one fewer than asked.
            int want = item.GetNum() - (shortOfOne && item == cost.GetItems()[0] ? 1 : 0);
            KnapsackManager.Instance.Reward(item.GetItemType(), want - KnapsackManager.Instance.GetItemNum(item.GetItemType()));
        }
    }

    private static JsonObject Item(int type, int num)
    {
        // The {type, num} pair that the server replies below use for costs and rewards.
        return new JsonObject { ["type"] = type, ["num"] = num };
    }

    /// <summary>The counts of the player's coins, diamonds, crops and experience, to give back.</summary>
    private static readonly int[] Kept = { 101, 102, 1001, 2001, 100003 };

    /// <summary>The diamonds spent count toward the tasks: the count is given back with them.</summary>
    private static readonly int Spent = TaskEventManager.GetTrueKey(TaskRequestType.CostDiamond, 0);

    /// <summary>
    /// The snapshot's last entry holds the daily count of diamonds spent, after one entry for each
    /// Kept item. GiveBack reads it back in the same layout.
    /// </summary>
    private static int[] Bag()
    {
        int[] bag = new int[Kept.Length + 1];
        for (int i = 0; i < Kept.Length; i++)
        {
            bag[i] = KnapsackManager.Instance.GetItemNum(Kept[i]);
        }
        // Spending diamonds in a test raises this daily value, so it is saved too.
        bag[Kept.Length] = GameTaskManager.Instance.GetDailyDataValue(Spent);
        return bag;
    }

    private static void GiveBack(int[] bag)
    {
        for (int i = 0; i < Kept.Length; i++)
        {
            // Rewards the difference between the saved and current count. For example, saved 500
            // coins with 320 now gives Reward(101, 180), and a count that grew gets a negative
            // difference.
            KnapsackManager.Instance.Reward(Kept[i], bag[i] - KnapsackManager.Instance.GetItemNum(Kept[i]));
        }
        // The daily count is set back by broadcasting the difference as a task value. For example,
        // 0 saved and 5 spent since gives -5.
        EventNotificationCenter.GetInstance().Broadcast("add_task_info_value", Spent, bag[Kept.Length] - GameTaskManager.Instance.GetDailyDataValue(Spent));
    }

    private static ExchangeBuildingData Market(out Building b)
    {
        // Building 11 is the exchange market in the session's save.
        b = BuildingManager.Instance.GetBuildingByID(11);
        return (ExchangeBuildingData)b.data;
    }

    private static int FreeColumn(ExchangeBuildingData market)
    {
        // Returns the first cell in CellList order whose state is Free. When none is Free the test
        // stops with an exception instead of acting on a busy column.
        foreach (ExchangeBuildingData.Cell cell in market.CellList)
        {
            if (cell.State == ExchangeState.Free)
            {
                return cell.ColumnId;
            }
        }
        throw new InvalidOperationException("no free column");
    }

    /// <summary>The sell tab's slot of the column: three slots to a shelf, in column order.</summary>
    private static Transform Slot(int column)
    {
        Transform shelves = GameSession.Find(Exchange + "Info_Sell/Info_Sell_Grid").transform;
        // Columns count from 1. Column 5 gives shelf (5-1)/3 = 1 and slot (5-1)%3 = 1, so it is
        // the second slot of the second shelf.
        return shelves.GetChild((column - 1) / 3).Find("Grid").GetChild((column - 1) % 3);
    }

    private static string SlotText(int column, string label)
    {
        // Reads the text of the UILabel at the given path under the column's slot, such as its
        // free, sold or collect label.
        return Slot(column).Find(label).GetComponent<UILabel>().text;
    }

    /// <summary>The page of the ship panel that shows the ship, once its flip has ended.</summary>
    private static Transform ShipPage(int shipId)
    {
        // Pages are only read after TurnEnable reports the flip is over. Reading them mid-flip
        // could find the wrong page.
        Assert.True(GameSession.RunUntil(() => TradeShipPanelController.Instance.TurnEnable()), "the page did not turn");
        foreach (Transform page in GameSession.Find(Ships + "Pages").transform)
        {
            // Pages are matched by the ship's displayed name, the same text
            // GlobalFormat.ShipItemName gives for the id, not by their order under Pages.
            if (page.Find("NameLabel").GetComponent<UILabel>().text == GlobalFormat.ShipItemName(shipId))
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
        // Port 10 is still locked at the start, and the asserts that follow count coins and
        // diamonds from the amounts read here.
        TradePortBuildingData port = Port(10, out b);
        int[] bag = Bag();
        int coins = KnapsackManager.Instance.GetCoin(), diamonds = KnapsackManager.Instance.GetDiamond();
        Assert.Equal(TradePortState.Locked, port.CurrentState);
        try
        {
            Tap(b);
            WaitFor(Buy + "ConfirmBtn");
            Assert.Equal("Open the trade port", GameSession.Text(Buy + "Title"));
            // The opening price is 200 coins. It is checked again as coins - 200 once the port is
            // Free.
            Assert.Equal("200", GameSession.Text(Buy + "ResGrid/00/NumLabel"));
            GameSession.Click(Buy + "ConfirmBtn");
            Assert.True(GameSession.RunUntil(() => port.CurrentState == TradePortState.Free), "the port was not bought");
            Assert.Equal(coins - 200, KnapsackManager.Instance.GetCoin());

            // The shipyard: ship 1 is built for 100 coins.
            Tap(b);
            WaitFor(Ships + "Pages");
            // The first tap on a Free port opens the shipyard. Ship 1's page is found by name
            // before its build button is pressed.
            Click(ShipPage(1).Find("BuildBtn"));
            Assert.True(GameSession.RunUntil(() => port.CurrentState == TradePortState.CreateShip), "the ship was not laid down");
            WaitGone(Ships + "Pages");
            // 300 is the 200 for the port plus the 100 for ship 1.
            Assert.Equal(coins - 300, KnapsackManager.Instance.GetCoin());
            Assert.Equal(1, port.ShipInfo.ShipId);

            // Its ten minutes are paid off in diamonds; the ship comes with three trips and an order.
            Tap(b);
            WaitFor(Buy + "ConfirmBtn");
            Assert.Equal("Finish the ship now", GameSession.Text(Buy + "Title"));
            // The finishing price is read from the panel instead of fixed, then checked against
            // the drop in diamonds.
            int price = int.Parse(GameSession.Text(Buy + "ResGrid/00/NumLabel"));
            GameSession.Click(Buy + "ConfirmBtn");
            Assert.True(GameSession.RunUntil(() => port.CurrentState == TradePortState.Standby), "the ship was not finished");
            Assert.Equal(diamonds - price, KnapsackManager.Instance.GetDiamond());
            // The order and its reward are captured before delivery. The last assert uses the
            // captured order object to prove a new order replaced it.
            CostInfo order = port.TradeInfo.Cost;
            KnapsackItem first = order.GetItems()[0];
            int gain = port.TradeInfo.Reward.GetItem(101).GetNum();

            // The order, its goods held, is delivered: the ship sets out with one trip fewer.
            Hold(order, false);
            Tap(b);
            WaitFor(Trade + "DeliverBtn");
            Assert.Equal("3", GameSession.Text(Trade + "Transport_Num_Value"));
            Assert.Equal(first.GetNum() + "/" + first.GetNum(), GameSession.Text(Trade + "Cost_Grid/00/NumLabel"));
            // Two ships stand by: the window pages to the other port's order and back.
            Building other;
            // Port 12 also stands by, so the trade panel can page to its order. Its first cost
            // item gives the label expected on the other page.
            KnapsackItem its = Port(12, out other).TradeInfo.Cost.GetItems()[0];
            GameSession.Click(Trade + "R_Btn");
            WaitFor(Trade + "L_Btn");
            Assert.Null(GameSession.Find(Trade + "R_Btn"));
            // Hold filled only port 10's order, so port 12's label shows the current holding over
            // the need. RunUntil waits while the page turns.
            Assert.True(GameSession.RunUntil(() => GameSession.Text(Trade + "Cost_Grid/00/NumLabel") == KnapsackManager.Instance.GetItemNum(its.GetItemType()) + "/" + its.GetNum()), "not paged");
            GameSession.Click(Trade + "L_Btn");
            WaitFor(Trade + "R_Btn");
            // Paging back must show port 10's order complete again, need over need.
            Assert.True(GameSession.RunUntil(() => GameSession.Text(Trade + "Cost_Grid/00/NumLabel") == first.GetNum() + "/" + first.GetNum()), "not paged back");
            GameSession.Click(Trade + "DeliverBtn");
            Assert.True(GameSession.RunUntil(() => port.CurrentState == TradePortState.Trading), "the ship did not set out");
            WaitGone(Trade + "DeliverBtn");
            // Hold set each item to exactly the order's need, so taking the order leaves zero. For
            // example, holding 4 against a need of 4 leaves 0.
            foreach (KnapsackItem item in order.GetItems())
            {
                Assert.Equal(0, KnapsackManager.Instance.GetItemNum(item.GetItemType()));
            }
            // The order's coin reward is paid when the ship sets out, on top of the 300 spent.
            Assert.Equal(coins - 300 + gain, KnapsackManager.Instance.GetCoin());
            // Setting out took one trip from the three the finished ship came with.
            Assert.Equal(2, port.ShipInfo.Count);
            Assert.NotSame(order, port.TradeInfo.Cost);
        }
        finally
        {
            // Puts back coins, diamonds and the goods that Hold granted. The port's bought state
            // is not part of the snapshot.
            GiveBack(bag);
        }
    }

    [Fact]
    public void TradePort_EveryOrderANewRoleDrawsPaysCoinsAndExperience()
    {
        Building b;
        TradePortBuildingData port = Port(12, out b);
        // The delivery reads the order's experience: an order that pays none cannot be delivered.
        for (int i = 0; i < 500; i++)
        {
            // 500 new orders are drawn for port 12 with 0 as the second argument, and every one
            // must pay both coins and experience.
            LitJson.JsonValue order = TradeShipOrderManager.Instance.NewOrderJson(port, 0);
            // The order's JSON is the failure message, so a failing draw shows its whole content.
            Assert.True(order.Get("gainMoney").GetInt() > 0 && order.Get("gainExp").GetInt() > 0, BJFramework.JsonUtility.ToString(order));
        }
    }

    [Fact]
    public void TradePort_ADeliveryShortOfCropsOffersThemForDiamondsAndTheShipStays()
    {
        Building b;
        TradePortBuildingData port = Port(12, out b);
        int[] bag = Bag();
        KnapsackItem first = port.TradeInfo.Cost.GetItems()[0];
        // The port's own order is held short by one of its first item, which makes the delivery
        // fail on that item.
        Hold(port.TradeInfo.Cost, true);
        try
        {
            Tap(b);
            WaitFor(Trade + "DeliverBtn");
            // For example, an order of 6 with 5 held shows "5/6".
            Assert.Equal((first.GetNum() - 1) + "/" + first.GetNum(), GameSession.Text(Trade + "Cost_Grid/00/NumLabel"));
            GameSession.Click(Trade + "DeliverBtn");
            WaitFor(Buy + "ConfirmBtn");
            // The one crop short, priced in diamonds.
            Assert.Equal("Not enough goods", GameSession.Text(Buy + "Title"));
            // The lack is exactly the one item short.
            Assert.Equal("1", GameSession.Text(Buy + "ResGrid/00/NumLabel"));
            // Two seconds pass before the checks, so any delivery the failed press might still
            // have started would show in the state and counts.
            GameSession.Run(2);
            Assert.Equal(TradePortState.Standby, port.CurrentState);
            Assert.Equal(3, port.ShipInfo.Count);
            Assert.Equal(first.GetNum() - 1, KnapsackManager.Instance.GetItemNum(first.GetItemType()));
            Assert.NotNull(GameSession.Find(Trade + "DeliverBtn"));
            // A click on the mask dismisses the price panel without buying. The trade panel
            // beneath stays open and is closed separately.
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
            // Clearing the order sends the port into RefreshTradeOrder, which the rest of the test
            // leaves through diamonds.
            Assert.True(GameSession.RunUntil(() => port.CurrentState == TradePortState.RefreshTradeOrder), "the order was not cleared");
            // The panel turns to the countdown of the next order and its price.
            WaitFor(Trade + "ClearCdBtn");
            Assert.Null(GameSession.Find(Trade + "Cost_Grid"));
            Assert.Null(GameSession.Find(Trade + "RefreshBtn"));
            // The countdown shows one hour or, if a second has passed before the read, 00:59 and
            // some seconds.
            Assert.Matches("^(01:00:00|00:59:[0-9][0-9])$", GameSession.Text(Trade + "RefreshTimeLabel"));
            GameSession.Click(Trade + "ClearCdBtn");
            WaitFor(Buy + "ConfirmBtn");
            Assert.Equal("New order now", GameSession.Text(Buy + "Title"));
            // The renewal price is read from the panel, is required to be positive, and must match
            // the diamonds spent.
            int price = int.Parse(GameSession.Text(Buy + "ResGrid/00/NumLabel"));
            Assert.True(price > 0);
            GameSession.Click(Buy + "ConfirmBtn");
            Assert.True(GameSession.RunUntil(() => port.CurrentState == TradePortState.Standby), "no new order");
            Assert.Equal(diamonds - price, KnapsackManager.Instance.GetDiamond());
            Assert.NotEmpty(port.TradeInfo.Cost.GetItems());
            // The new order's cells return to the panel and the countdown button goes away.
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
        // The Change button leads to the shipyard, which opens on ship 1's page. ShipPage(1) waits
        // for that first flip.
        ShipPage(1);
        GameSession.Click(Ships + "R_Btn");
        // Ship 2's page is the last one, so the right arrow is gone there.
        Transform page = ShipPage(2);
        // Ship 2 is above the player's level, so its page offers the lock button instead of the
        // build button.
        Assert.False(page.Find("BuildBtn").gameObject.activeSelf);
        Assert.True(page.Find("LockBtn").gameObject.activeSelf);
        Assert.Null(GameSession.Find(Ships + "R_Btn"));

        GameSession.Click(Ships + "L_Btn");
        // Port 12 already has ship 1, so building it again asks first in the info dialog.
        Click(ShipPage(1).Find("BuildBtn"));
        WaitFor(Dlg + "info_content_label");
        Assert.Equal("You already have a ship. Build this one instead?", GameSession.Text(Dlg + "info_content_label"));
        // Closing the dialog declines. The coins, the three trips and the Standby state must stay
        // as they were.
        GameSession.Click(Dlg + "info_close_btn");
        WaitGone(Dlg + "info_content_label");
        GameSession.Click(Ships + "CloseBtn");
        WaitGone(Ships + "Pages");
        Assert.Equal(coins, KnapsackManager.Instance.GetCoin());
        Assert.Equal(3, port.ShipInfo.Count);
        Assert.Equal(TradePortState.Standby, port.CurrentState);
    }

    [Fact]
    public void ExchangeGoodsPutOnSaleAreSoldAndTheirCoinsTaken()
    {
        Building b;
        ExchangeBuildingData market = Market(out b);
        int[] bag = Bag();
        // The crops are set to exactly 10, since the list's "x10" and the counts below depend on
        // it.
        KnapsackManager.Instance.Reward(1001, 10 - KnapsackManager.Instance.GetItemNum(1001));
        int coins = KnapsackManager.Instance.GetCoin();
        // The free column is picked before the market opens because every slot path below is built
        // from it.
        int column = FreeColumn(market);
        try
        {
            Tap(b);
            WaitFor(Exchange + "Info_Sell");
            // The slot of a free column shows its free label.
            Assert.Equal("Empty", SlotText(column, "Info_Free/Info_Free_Label"));
            Click(Slot(column).Find("Info_Btn"));
            WaitFor(Putaway + "Info_PutBtn");
            // The crops' tab lists the ten crops held; half of them are offered at the middle price.
            Click(GameSession.Find(Putaway + "ResBtnGrid").transform.GetChild(0));
            Transform item = GameSession.Find(Putaway + "Info_ScrollView/Info_Grid").transform.GetChild(0);
            Assert.Equal("x10", item.Find("Num").GetComponent<UILabel>().text);
            Click(item);
            // The putaway starts at half of the 10 held, 5, with a total price of 15. The next
            // test shows a unit price of 3, the middle of its 1 to 5 range, and 5 × 3 = 15.
            Assert.Equal("5", GameSession.Text(Putaway + "Info_Res_Num_Label"));
            Assert.Equal("15", GameSession.Text(Putaway + "Info_Res_Price_Label"));
            GameSession.Click(Putaway + "Info_PutBtn");
            WaitGone(Putaway + "Info_PutBtn");
            Assert.True(GameSession.RunUntil(() => market.GetCell(column).State == ExchangeState.OnSale), "not on sale");
            // Listing takes the 5 offered crops out of the bag at once, leaving 5 of 10.
            Assert.Equal(5, KnapsackManager.Instance.GetItemNum(1001));
            Assert.Equal("X5", SlotText(column, "Info_Sold/Info_Sold_Num"));
            Assert.Equal("15", SlotText(column, "Info_Sold/Info_Sold_Price"));

            // The server tells of the sale; the slot offers its coins.
            game_.Push("{\"type\":6,\"columnId\":" + column + "}");
            // The Push notice names the column that sold. A tenth of a second lets the game handle
            // it before the slot is read.
            GameSession.Run(0.1f);
            Assert.Equal("15", SlotText(column, "Info_Collect/Info_Collect_Label"));
            Click(Slot(column).Find("Info_Btn"));
            // Collecting pays the listed total of 15, and the column is Free again.
            Assert.True(GameSession.RunUntil(() => KnapsackManager.Instance.GetCoin() == coins + 15), "the coins were not taken");
            Assert.Equal(ExchangeState.Free, market.GetCell(column).State);
            Assert.True(Slot(column).Find("Info_Free").gameObject.activeSelf);
            GameSession.Click(Exchange + "CloseBtn");
            WaitGone(Exchange + "CloseBtn");
        }
        finally
        {
            GiveBack(bag);
        }
    }

    [Fact]
    public void Exchange_TheCountStaysWithinTheGoodsHeldAndThePriceWithinItsRange()
    {
        Building b;
        ExchangeBuildingData market = Market(out b);
        int[] bag = Bag();
        KnapsackManager.Instance.Reward(1001, 10 - KnapsackManager.Instance.GetItemNum(1001));
        int column = FreeColumn(market);
        try
        {
            Tap(b);
            WaitFor(Exchange + "Info_Sell");
            Click(Slot(column).Find("Info_Btn"));
            WaitFor(Putaway + "Info_PutBtn");
            // Nothing chosen: nothing is put on sale.
            GameSession.Click(Putaway + "Info_PutBtn");
            // With no crop chosen the put button does nothing, and the putaway window stays open.
            Assert.NotNull(GameSession.Find(Putaway + "Info_PutBtn"));
            Click(GameSession.Find(Putaway + "ResBtnGrid").transform.GetChild(0));
            Click(GameSession.Find(Putaway + "Info_ScrollView/Info_Grid").transform.GetChild(0));

            // Up to the ten held, at the same unit price, then no further.
            for (int i = 0; i < 5; i++)
            {
                // Five presses take the count from its start of 5 up to the 10 held.
                GameSession.Click(Putaway + "Info_Res_Num_AddBtn");
            }
            Assert.Equal("10", GameSession.Text(Putaway + "Info_Res_Num_Label"));
            // The label shows the total: 10 × 3 = 30.
            Assert.Equal("30", GameSession.Text(Putaway + "Info_Res_Price_Label"));
            // At the holding the add button no longer takes clicks.
            Assert.False(UICamera.Click(GameSession.Find(Putaway + "Info_Res_Num_AddBtn")));
            for (int i = 0; i < 9; i++)
            {
                // Nine presses take the count from 10 down to 1, giving a total of 1 × 3 = 3.
                GameSession.Click(Putaway + "Info_Res_Num_ReduceBtn");
            }
            Assert.Equal("1", GameSession.Text(Putaway + "Info_Res_Num_Label"));
            Assert.Equal("3", GameSession.Text(Putaway + "Info_Res_Price_Label"));
            Assert.False(UICamera.Click(GameSession.Find(Putaway + "Info_Res_Num_ReduceBtn")));

            // One crop sells for 1 to 5 coins.
            GameSession.Click(Putaway + "Info_Res_Price_AddBtn");
            // With a count of 1 the total equals the unit price. Two presses raise it from 3 to 5,
            // the top of its range.
            GameSession.Click(Putaway + "Info_Res_Price_AddBtn");
            Assert.Equal("5", GameSession.Text(Putaway + "Info_Res_Price_Label"));
            Assert.False(UICamera.Click(GameSession.Find(Putaway + "Info_Res_Price_AddBtn")));
            for (int i = 0; i < 4; i++)
            {
                // Four presses lower the unit price from 5 to 1, its floor, where the reduce
                // button stops taking clicks.
                GameSession.Click(Putaway + "Info_Res_Price_ReduceBtn");
            }
            Assert.Equal("1", GameSession.Text(Putaway + "Info_Res_Price_Label"));
            Assert.False(UICamera.Click(GameSession.Find(Putaway + "Info_Res_Price_ReduceBtn")));

            // Crops spent meanwhile: the listed count follows, and the last one spent takes the crop off the list.
            Transform crop = GameSession.Find(Putaway + "Info_ScrollView/Info_Grid").transform.GetChild(0);
            // Spending 4 of the 10 crops outside the window updates its count to "x6". Spending
            // the other 6 leaves none, and the entry hides.
            KnapsackManager.Instance.Cost(1001, 4);
            Assert.Equal("x6", crop.Find("Num").GetComponent<UILabel>().text);
            KnapsackManager.Instance.Cost(1001, 6);
            Assert.False(crop.gameObject.activeSelf);
            // The 10 crops are given back so the count after closing is 10 again.
            KnapsackManager.Instance.Reward(1001, 10);

            GameSession.Click(Putaway + "CloseBtn");
            WaitGone(Putaway + "Info_PutBtn");
            // Closing without putting anything up leaves the column Free.
            Assert.Equal(ExchangeState.Free, market.GetCell(column).State);
            Assert.Equal(10, KnapsackManager.Instance.GetItemNum(1001));
            GameSession.Click(Exchange + "CloseBtn");
            WaitGone(Exchange + "CloseBtn");
        }
        finally
        {
            GiveBack(bag);
        }
    }

    [Fact]
    public void Exchange_ASaleCancelledForADiamondGivesTheGoodsBackUnlessTheyHaveSold()
    {
        Building b;
        ExchangeBuildingData market = Market(out b);
        int[] bag = Bag();
        // Again exactly 10 crops, so the returns and losses below can be checked against fixed
        // numbers.
        KnapsackManager.Instance.Reward(1001, 10 - KnapsackManager.Instance.GetItemNum(1001));
        int column = FreeColumn(market), diamonds = KnapsackManager.Instance.GetDiamond();
        ExchangeBuilding exchange = (ExchangeBuilding)b.bd;
        // The goods are listed straight through the building rather than through the panels. The
        // asserts further down show 2 crops leaving the bag and 4 coins to collect.
        exchange.SendSellCommand(market, column, 1001, 2, 4);
        Assert.True(GameSession.RunUntil(() => market.GetCell(column).State == ExchangeState.OnSale), "not on sale");
        // The reply to message 21094 returns the 2 crops and charges 1 of item 102, the diamond
        // that the price panel asks for.
        game_.Server.SetReply(21094, new JsonObject
        {
            ["rewardInfo"] = new JsonArray(new JsonObject { ["type"] = 1001, ["num"] = 2 }),
            ["costInfo"] = new JsonArray(new JsonObject { ["type"] = 102, ["num"] = 1 })
        });
        try
        {
            Tap(b);
            WaitFor(Exchange + "Info_Sell");
            Click(Slot(column).Find("Info_Btn"));
            WaitFor(Buy + "ConfirmBtn");
            Assert.Equal("Take these goods off sale", GameSession.Text(Buy + "Title"));
            Assert.Equal("1", GameSession.Text(Buy + "ResGrid/00/NumLabel"));
            // The count of received 21094 messages is taken before the click, so the index of the
            // new one is known.
            int sent = game_.Server.Received(21094).Count;
            GameSession.Click(Buy + "ConfirmBtn");
            Assert.True(GameSession.RunUntil(() => market.GetCell(column).State == ExchangeState.Free), "the sale was not cancelled");
            // The game sent the cancelled column's id.
            Assert.Equal(column, (int)game_.Server.Received(21094)[sent]["columnId"]);
            // The 2 crops came back, bringing the holding from 8 to 10, and one diamond was spent.
            Assert.Equal(10, KnapsackManager.Instance.GetItemNum(1001));
            Assert.Equal(diamonds - 1, KnapsackManager.Instance.GetDiamond());
            Assert.True(Slot(column).Find("Info_Free").gameObject.activeSelf);

            // Sold before the cancel reached the server: the slot offers the coins instead.
            exchange.SendSellCommand(market, column, 1001, 2, 4);
            // The same 2 crops are listed again, for the case where the server reports the sale
            // gone.
            Assert.True(GameSession.RunUntil(() => market.GetCell(column).State == ExchangeState.OnSale), "not on sale again");
            // This reply carries only the status code. The game shows the bought-first dialog and
            // turns the cell to SoldOut.
            game_.Server.SetReply(21094, new JsonObject { ["sc"] = 1405 });
            Click(Slot(column).Find("Info_Btn"));
            WaitFor(Buy + "ConfirmBtn");
            GameSession.Click(Buy + "ConfirmBtn");
            WaitFor(Dlg + "info_content_label");
            Assert.Equal("Someone bought it first.", GameSession.Text(Dlg + "info_content_label"));
            Assert.Equal(ExchangeState.SoldOut, market.GetCell(column).State);
            Assert.Equal("4", SlotText(column, "Info_Collect/Info_Collect_Label"));
            // Nothing was returned, so the 2 listed crops stay gone, 10 - 2 = 8, and the slot
            // offers the 4 coins instead.
            Assert.Equal(8, KnapsackManager.Instance.GetItemNum(1001));
            GameSession.Click(Dlg + "DlgGrid/info_confirm_btn");
            WaitGone(Dlg + "info_content_label");
            // Collecting those coins frees the column.
            Click(Slot(column).Find("Info_Btn"));
            Assert.True(GameSession.RunUntil(() => market.GetCell(column).State == ExchangeState.Free), "the coins were not taken");
            GameSession.Click(Exchange + "CloseBtn");
            WaitGone(Exchange + "CloseBtn");
        }
        finally
        {
            // The reply is reset before GiveBack, so later tests get the session's own answer to
            // 21094.
            game_.Server.SetReply(21094, null);
            GiveBack(bag);
        }
    }

    [Fact]
    public void Exchange_ALockedColumnIsRefusedShortOfDiamondsThenUnlockedAndTheNextOffered()
    {
        Building b;
        ExchangeBuildingData market = Market(out b);
        int[] bag = Bag();
        // The save has column 3 locked, and its slot shows an unlock price of 5.
        Assert.Equal(ExchangeState.Lock, market.GetCell(3).State);
        // Spending all but 4 diamonds leaves exactly 4. For example, 50 held gives Cost(102, 46).
        KnapsackManager.Instance.Cost(102, KnapsackManager.Instance.GetDiamond() - 4);
        try
        {
            Tap(b);
            WaitFor(Exchange + "Info_Sell");
            Assert.Equal("5", SlotText(3, "Info_Unlock/Info_Unlock_Label"));
            // The column after a locked one is hidden until that one is unlocked.
            Assert.False(Slot(4).gameObject.activeSelf);
            Click(Slot(3).Find("Info_Btn"));
            // The slot's button first asks in the info dialog, and confirming it starts the
            // unlock.
            GameSession.Click(Dlg + "DlgGrid/info_confirm_btn");
            // Four diamonds: the lack of one is offered, and the column stays locked.
            WaitFor(Buy + "ConfirmBtn");
            Assert.Equal("Not enough diamonds", GameSession.Text(Buy + "Title"));
            // 5 asked minus 4 held leaves a lack of 1.
            Assert.Equal("1", GameSession.Text(Buy + "ResGrid/00/NumLabel"));
            GameSession.Click(GameSession.Anchor + "MaskPanel/Mask");
            WaitGone(Buy + "ConfirmBtn");
            Assert.Equal(ExchangeState.Lock, market.GetCell(3).State);
            Assert.Equal(4, KnapsackManager.Instance.GetDiamond());

            // One more diamond makes 5, the price, and the unlock then spends all of them: 5 - 5 =
            // 0.
            KnapsackManager.Instance.Reward(102, 1);
            Click(Slot(3).Find("Info_Btn"));
            GameSession.Click(Dlg + "DlgGrid/info_confirm_btn");
            Assert.True(GameSession.RunUntil(() => market.GetCell(3).State == ExchangeState.Free), "not unlocked");
            Assert.Equal(0, KnapsackManager.Instance.GetDiamond());
            Assert.True(Slot(3).Find("Info_Free").gameObject.activeSelf);
            Assert.True(Slot(4).gameObject.activeSelf);
            // Unlocking column 3 shows column 4 with its own, higher price of 10.
            Assert.Equal("10", SlotText(4, "Info_Unlock/Info_Unlock_Label"));
            GameSession.Click(Exchange + "CloseBtn");
            WaitGone(Exchange + "CloseBtn");
        }
        finally
        {
            GiveBack(bag);
        }
    }

    [Fact]
    public void Exchange_OrdersOfOthersAreBoughtForCoinsUnlessSoldFirst()
    {
        Building b;
        ExchangeBuildingData market = Market(out b);
        int[] bag = Bag();
        // The game's clock is used so the orders' expiry and refresh times lie ahead of it.
        long now = GameManager.GetInstance().GetCurrentTime();
        // Each fake order offers 2 crops for 8 coins in the given column, for ten minutes, and is
        // not yet sold.
        Func<string, int, JsonObject> order = (gpId, column) => new JsonObject
        {
            ["gpId"] = gpId, ["allPrice"] = 8, ["columnId"] = column, ["resourceId"] = 1001, ["num"] = 2,
            ["expiredTime"] = now + 600, ["sellFlag"] = false
        };
        // The order list has three sellers in columns 1 to 3 and its next refresh an hour away.
        game_.Server.SetReply(21098, new JsonObject { ["nextRefreshTime"] = now + 3600, ["orderInfo"] = new JsonArray(order("seller-1", 1), order("seller-2", 2), order("seller-3", 3)) });
        // Buying gains 2 crops and costs 8 coins (item 101), matching what each order shows.
        game_.Server.SetReply(21097, new JsonObject
        {
            ["rewardInfo"] = new JsonArray(new JsonObject { ["type"] = 1001, ["num"] = 2 }),
            ["costInfo"] = new JsonArray(new JsonObject { ["type"] = 101, ["num"] = 8 })
        });
        int coins = KnapsackManager.Instance.GetCoin(), crops = KnapsackManager.Instance.GetItemNum(1001);
        try
        {
            Tap(b);
            WaitFor(Exchange + "Info_Btn_Buy");
            GameSession.Click(Exchange + "Info_Btn_Buy");
            // The buy tab asks for the orders when it opens, and the test waits until all three
            // are in.
            Assert.True(GameSession.RunUntil(() => market.orderList.Count == 3), "no orders");
            // One second lets the shelf build its entries before they are read.
            GameSession.Run(1);
            // The three orders fill the three slots of the first shelf, in the order given.
            Transform shelf = GameSession.Find(Exchange + "Info_Buy/Info_Buy_ScrollView/Info_Buy_Grid").transform.GetChild(0).Find("Grid");
            Transform first = shelf.GetChild(0), second = shelf.GetChild(1), third = shelf.GetChild(2);
            Assert.Equal("X2", first.Find("Info_Sold/Info_Sold_ResLabel").GetComponent<UILabel>().text);
            Assert.Equal("8", first.Find("Info_Sold/Info_Sold_Price").GetComponent<UILabel>().text);

            Click(first.Find("Info_Btn"));
            WaitFor(Buy + "ConfirmBtn");
            Assert.Equal("Buy these goods", GameSession.Text(Buy + "Title"));
            int sent = game_.Server.Received(21097).Count;
            GameSession.Click(Buy + "ConfirmBtn");
            Assert.True(GameSession.RunUntil(() => KnapsackManager.Instance.GetCoin() == coins - 8), "not bought");
            // The request names the seller and column of the bought order.
            JsonObject buy = game_.Server.Received(21097)[sent];
            Assert.Equal("seller-1", (string)buy["sellGpId"]);
            Assert.Equal(1, (int)buy["columnId"]);
            // The 2 bought crops are added to the count read before.
            Assert.Equal(crops + 2, KnapsackManager.Instance.GetItemNum(1001));
            Assert.True(first.Find("Info_SoldOut").gameObject.activeSelf);
            // A sold-out entry no longer takes clicks.
            Assert.False(UICamera.Click(first.Find("Info_Btn").gameObject));

            // The server tells of an order sold to someone else (push 8): it shows sold out.
            game_.Push("{\"type\":8,\"gpId\":\"seller-3\",\"columnId\":3,\"time\":" + (now + 600) + "}");
            // Push notice 8 names seller-3 in column 3. A tenth of a second lets the game mark it
            // before the check.
            GameSession.Run(0.1f);
            Assert.True(third.Find("Info_SoldOut").gameObject.activeSelf);
            Assert.False(UICamera.Click(third.Find("Info_Btn").gameObject));

            // Another buyer was first: the order shows sold out and nothing is paid.
            game_.Server.SetReply(21097, new JsonObject { ["sc"] = 1409 });
            // This reply carries only the status code 1409. The second order then fails with the
            // bought-first dialog.
            Click(second.Find("Info_Btn"));
            WaitFor(Buy + "ConfirmBtn");
            GameSession.Click(Buy + "ConfirmBtn");
            WaitFor(Dlg + "info_content_label");
            Assert.Equal("Someone bought it first.", GameSession.Text(Dlg + "info_content_label"));
            Assert.True(second.Find("Info_SoldOut").gameObject.activeSelf);
            // The coin count is still the one after the first purchase, so the failed buy charged
            // nothing.
            Assert.Equal(coins - 8, KnapsackManager.Instance.GetCoin());
            GameSession.Click(Dlg + "DlgGrid/info_confirm_btn");
            WaitGone(Dlg + "info_content_label");
            GameSession.Click(Exchange + "CloseBtn");
            WaitGone(Exchange + "CloseBtn");
        }
        finally
        {
            // Both replies are reset so later tests get the session's own answers.
            game_.Server.SetReply(21098, null);
            game_.Server.SetReply(21097, null);
            GiveBack(bag);
        }
    }

    private const string WorldMap = GameSession.Anchor + "WorldMapPanel/FrontPanel/";
    private const string Island = GameSession.Anchor + "TradeIslandPanel/";
    /// <summary>
    /// The first entry of the trade island's order list.
    /// </summary>
    private const string Order = Island + "OrderList/00/";

    /// <summary>The HUD's world-map button, then the Pacific: the sea is loaded with the ship, the islands and the rivals given.</summary>
    private void EnterThePacific(params JsonObject[] rivals)
    {
        // Both sea replies are set before the click, so they are in place when the Pacific loads.
        // The boxes and pirates are empty, and rivals holds any rival ships given.
        game_.Server.SetReply(21615, new JsonObject { ["boxInfo"] = new JsonArray(), ["pirateInfo"] = new JsonArray() });
        game_.Server.SetReply(21617, new JsonObject { ["fakePlayerInfo"] = new JsonArray(rivals) });
        // LGrid/203 is the HUD button that opens the ocean chooser.
        GameSession.Click(GameSession.Anchor + "MainPanel/FrontPanel/LGrid/203");
        WaitFor(GameSession.Anchor + "WorldMapSelectPanel/CloseBtn");
        GameSession.Click(GameSession.Anchor + "WorldMapSelectPanel/ClipPanel/PacificBtn");
        // At sea once the ocean controller exists and the clouds of the change are gone.
        Assert.True(GameSession.RunUntil(() => OceanController.Instance != null && CloudAnimationController.Instance == null), "not at sea");
    }

    /// <summary>The world map's back button: home again, the island reloaded.</summary>
    private void GoHome()
    {
        // The replies are cleared before the early return, so they are reset even when the test
        // already left the sea or never reached it.
        game_.Server.SetReply(21615, null);
        game_.Server.SetReply(21617, null);
        if (OceanController.Instance == null)
        {
            return;
        }
        // Every window under the anchor except the world map's own panel is ended, so no window
        // covers the back button.
        foreach (Transform t in GameSession.Find(GameSession.Anchor).transform)
        {
            // The windows but the sea's own (a window's mask goes with it).
            if (t.name != "WorldMapPanel" && t.GetComponent<UIComponent>() != null)
            {
                t.GetComponent<UIComponent>().End();
            }
        }
        GameSession.Click(WorldMap + "BackBtn");
        // Home once the main UI is back and the clouds have gone.
        Assert.True(GameSession.RunUntil(() => MainUIController.Instance != null && CloudAnimationController.Instance == null), "not back home");
    }

    [Fact]
    public void WorldMapEnteredFromTheHudWithTheShipInThePacificAndLeftForHome()
    {
        try
        {
            EnterThePacific();
            Assert.True(WorldMapManager.Instance.InWorldMap);
            Assert.Null(GameSession.Find(GameSession.Anchor + "MainPanel"));
            Assert.Equal(KnapsackManager.Instance.GetCoin().ToString(), GameSession.Text(WorldMap + "TR_Coin_Number"));
            Assert.Equal(PlayerLevelManager.Instance.GetCurrentLevel().ToString(), GameSession.Text(WorldMap + "TL_Level_Value"));
            // The ship of the profile, where it was left, among the ocean's islands.
            Assert.NotNull(GameSession.Find("/Ship/ModelPos/ship_model/model_anchor/ship_1"));
            // The profile's ship sits at the world origin.
            Assert.Equal(Vector3.zero, ShipMoveController.Instance.transform.position);
            Assert.NotNull(GameSession.Find("/OceanPoint/Ocean_Pacific/Island/Island_Trade_1"));

            // The count of 21601 messages is taken before leaving, so the one sent on leaving can
            // be read.
            int sent = game_.Server.Received(21601).Count;
            GameSession.Click(WorldMap + "BackBtn");
            Assert.True(GameSession.RunUntil(() => MainUIController.Instance != null && CloudAnimationController.Instance == null), "not back home");
            // The ship's place is kept for the next time.
            JsonObject pos = game_.Server.Received(21601)[sent];
            // The message sent on leaving gives map type 1, the Pacific that was entered.
            Assert.Equal(1, (int)pos["shipMapType"]);
            Assert.False(WorldMapManager.Instance.InWorldMap);
            Assert.Null(GameSession.Find(GameSession.Anchor + "WorldMapPanel"));
            // The HUD and its world-map button are back, and the world map panel is gone.
            Assert.NotNull(GameSession.Find(GameSession.Anchor + "MainPanel/FrontPanel/LGrid/203"));
        }
        finally
        {
            // By here the test has already gone home, so GoHome only clears the replies.
            GoHome();
        }
    }

    [Fact]
    public void WorldMap_ARivalsShipSailsTheSeaAndItsTagOpensTheRivalsPanel()
    {
        const string Tag = GameSession.Anchor + "WorldMapPanel/MidPanel/HudItem/HudPanel/FakeShip0/FakeShip0_FakePlayerTip";
        try
        {
            // One rival with ship 1, which loads the ship_1 model under /FakeShip.
            EnterThePacific(new JsonObject { ["gpId"] = "20031", ["name"] = "Gil", ["icon"] = "1", ["level"] = 5, ["shipId"] = 1 });
            WaitFor("/FakeShip/ModelPos/ship_model/model_anchor/ship_1");
            // The rival's JSON gives no position, and its ship stands at (10, 0, 10).
            Assert.Equal(new Vector3(10, 0, 10), GameSession.Find("/FakeShip").transform.position);
            Assert.Equal("Gil", GameSession.Text(Tag + "/Name_Label"));
            // The rival's name tag in the HUD opens the rival's panel with the same name.
            GameSession.Click(Tag);
            WaitFor(GameSession.Anchor + "FakePlayerPanel/Name_Label");
            Assert.Equal("Gil", GameSession.Text(GameSession.Anchor + "FakePlayerPanel/Name_Label"));
        }
        finally
        {
            GoHome();
        }
    }

    [Fact]
    public void WorldMap_OnlyThePacificIsOpenAndItIsTheOceanAlreadyShown()
    {
        const string Select = GameSession.Anchor + "WorldMapSelectPanel/";
        try
        {
            EnterThePacific();
            GameSession.Click(WorldMap + "WorldMapSelectBtn");
            WaitFor(Select + "CloseBtn");
            GameSession.Click(Select + "ClipPanel/AtlanticBtn");
            // The Atlantic is refused with a tip, and the Pacific, already shown, is refused with
            // another. Neither starts a change of sea.
            Assert.Equal("This ocean is not open yet.", LastTip());
            GameSession.Click(Select + "ClipPanel/PacificBtn");
            Assert.Equal("You are in this ocean.", LastTip());
            GameSession.Click(Select + "CloseBtn");
            WaitGone(Select + "CloseBtn");
            // Still at sea and no cloud transition started.
            Assert.NotNull(OceanController.Instance);
            Assert.Null(CloudAnimationController.Instance);
        }
        finally
        {
            GoHome();
        }
    }

    /// <summary>The pointer on the ocean's trade island: its panel opens.</summary>
    private static void TapIsland()
    {
        // The trade island of the Pacific in the scene. A tap on it opens the trade island panel,
        // and the wait ends when the first order's deliver button shows.
        GameObject island = GameSession.Find("/OceanPoint/Ocean_Pacific/Island/Island_Trade_1");
        Tap(island);
        WaitFor(Order + "NormalPanel/GetBtn");
    }

    [Fact]
    public void TradeIslandOrderDeliveredForItsCoinsExperienceAndFavourThenCoolsDown()
    {
        int[] bag = Bag();
        long now = GameManager.GetInstance().GetCurrentTime();
        // The reply to 21608 is the island after delivery: favour 1, no cool-downs, and a next
        // order of 40 coins and 5 experience for 3 crops due in an hour.
        game_.Server.SetReply(21608, new JsonObject
        {
            ["changeIsland"] = new JsonObject
            {
                ["id"] = 1, ["favorExp"] = 1, ["resCdList"] = new JsonArray(), ["treasureCdList"] = new JsonArray(),
                ["taskInfo"] = new JsonArray(new JsonObject { ["coin"] = 40, ["exp"] = 5, ["refreshTime"] = now + 3600, ["costInfo"] = new JsonArray(Item(1001, 3)) })
            }
        });
        try
        {
            EnterThePacific();
            // Exactly 2 crops are held, which the island's current order asks for.
            KnapsackManager.Instance.Reward(1001, 2 - KnapsackManager.Instance.GetItemNum(1001));
            int coins = KnapsackManager.Instance.GetCoin(), exp = KnapsackManager.Instance.GetExp();
            TapIsland();
            // The order shows held over needed: 2 of 2.
            Assert.Equal("2/2", GameSession.Text(Order + "NormalPanel/CostList/00/NumLabel"));
            int sent = game_.Server.Received(21608).Count;
            GameSession.Click(Order + "NormalPanel/GetBtn");
            Assert.True(GameSession.RunUntil(() => game_.Server.Received(21608).Count > sent), "not delivered");
            JsonObject done = game_.Server.Received(21608)[sent];
            // The request names island 1 and order 0.
            Assert.Equal(1, (int)done["nodeId"]);
            Assert.Equal(0, (int)done["sub"]);
            Assert.True(GameSession.RunUntil(() => KnapsackManager.Instance.GetCoin() == coins + 30), "no coins");
            Assert.Equal(0, KnapsackManager.Instance.GetItemNum(1001));
            // The asserts give 30 coins and 4 experience, not the reply's 40 and 5, so what is
            // paid is the delivered order's reward. The next order is the one in the reply.
            Assert.Equal(exp + 4, KnapsackManager.Instance.GetExp());
            // The favour comes from the reply's favorExp.
            Assert.Equal(1, TradeIslandManager.Instance.GetInfo(1).FavorExp);
            // The next order comes after its cool-down.
            WaitFor(Order + "CdPanel/CD_Label");
            // The order's normal panel gives way to its cool-down panel.
            Assert.Null(GameSession.Find(Order + "NormalPanel"));
            GameSession.Click(Island + "CloseBtn");
            WaitGone(Island + "CloseBtn");
        }
        finally
        {
            // Cleared before going home so the reply does not reach later tests.
            game_.Server.SetReply(21608, null);
            GoHome();
            GiveBack(bag);
        }
    }

    [Fact]
    public void TradeIsland_AnOrderShortOfCropsIsNotSentAndAResourceBoughtCoolsDownOnTheSmallMapToo()
    {
        const string Res = Island + "ResList/00/";
        int[] bag = Bag();
        try
        {
            EnterThePacific();
            // One crop against the order's need of two makes a shortage of one.
            KnapsackManager.Instance.Reward(1001, 1 - KnapsackManager.Instance.GetItemNum(1001));
            int coins = KnapsackManager.Instance.GetCoin(), sent = game_.Server.Received(21608).Count;
            TapIsland();
            GameSession.Click(Order + "NormalPanel/GetBtn");
            WaitFor(Buy + "ConfirmBtn");
            Assert.Equal("1", GameSession.Text(Buy + "ResGrid/00/NumLabel"));
            GameSession.Click(GameSession.Anchor + "MaskPanel/Mask");
            WaitGone(Buy + "ConfirmBtn");
            GameSession.Run(1);
            // No delivery message was sent, and the crop is still held.
            Assert.Equal(sent, game_.Server.Received(21608).Count);
            Assert.Equal(1, KnapsackManager.Instance.GetItemNum(1001));

            // A crop for 20 coins, then the stall waits for the next one.
            Assert.Equal("20", GameSession.Text(Res + "NormalPanel/Cost/NumLabel"));
            // The stall's price is 20 coins. The count of 21611 messages is taken before the
            // purchase.
            int bought = game_.Server.Received(21611).Count;
            GameSession.Click(Res + "NormalPanel/BuyBtn");
            Assert.True(GameSession.RunUntil(() => KnapsackManager.Instance.GetItemNum(1001) == 2), "not bought");
            Assert.Equal(coins - 20, KnapsackManager.Instance.GetCoin());
            JsonObject buy = game_.Server.Received(21611)[bought];
            // The buy request carries type 1.
            Assert.Equal(1, (int)buy["type"]);
            WaitFor(Res + "CdPanel/CD_Label");
            // Just after the purchase the stall's countdown reads under two minutes, 00:00 or
            // 00:01 and some seconds.
            Assert.Matches("^00:0[01]:[0-9][0-9]$", GameSession.Text(Res + "CdPanel/CD_Label"));
            GameSession.Click(Island + "CloseBtn");
            WaitGone(Island + "CloseBtn");

            // The sea's small map marks the island with its stall, now cooling down, and the ship.
            const string Small = GameSession.Anchor + "SmallMapPanel/Pacific/";
            // The world map's small-map button opens the Pacific's small map.
            GameSession.Click(WorldMap + "SmallMapBtn");
            WaitFor(Small + "Trade_1_TL/Trade_TL/NameLabel");
            Assert.Equal("Palm Island", GameSession.Text(Small + "Trade_1_TL/Trade_TL/NameLabel"));
            // A fill above 0.9 on the stall's cool-down sprite shows the wait has only just begun.
            Assert.True(GameSession.Find(Small + "Trade_1_TL/Trade_TL/ResList/00/CD").GetComponent<UISprite>().fillAmount > 0.9f);
            Assert.NotNull(GameSession.Find(Small + "Ship"));
            GameSession.Click(GameSession.Anchor + "SmallMapPanel/CloseBtn");
            WaitGone(GameSession.Anchor + "SmallMapPanel/CloseBtn");
        }
        finally
        {
            GoHome();
            GiveBack(bag);
        }
    }

    private const string Air = GameSession.Anchor + "AirShipPanel/";
    private const string AirFront = Air + "Info_Front_Panel/";
    private const string BoxInfo = AirFront + "Info_Front_BoxInfo/BoxTaskInfoItem/";

    /// <summary>The server's first challenge: one box of two crops, worth 10 coins and 2 experience.</summary>
    private void FirstChallenge()
    {
        // The box is order 1, asking 2 crops, not loaded and needing no help. It pays 10 coins and
        // 2 experience.
        JsonObject box = new JsonObject
        {
            ["orderId"] = 1, ["type"] = 1001, ["num"] = 2, ["isLoad"] = 0, ["isNeedHelp"] = 0,
            ["rewardInfo"] = new JsonArray(Item(101, 10), Item(100003, 2))
        };
        JsonObject challenge = new JsonObject
        {
            ["barrierId"] = 1, ["startTime"] = GameManager.GetInstance().GetCurrentTime(), ["isComplete"] = 0, ["starLevel"] = 0,
            ["headId"] = 4005, ["pos"] = 1, ["boxSet"] = new JsonArray(box)
        };
        // The challenge list sits under changeBuilding.info.challenge. StartAirShip sets it before
        // the start is pressed, so the start request gets this reply.
        game_.Server.SetReply(21452, new JsonObject { ["changeBuilding"] = new JsonObject { ["info"] = new JsonObject { ["challenge"] = new JsonArray(challenge) } } });
    }

    /// <summary>The airship tapped, and its first challenge started from the start panel.</summary>
    private AirShipBuildingData StartAirShip(int id)
    {
        // The building's data is the AirShipBuildingData whose challenge and boxes the tests read.
        Building b = BuildingManager.Instance.GetBuildingByID(id);
        AirShipBuildingData ship = (AirShipBuildingData)b.data;
        FirstChallenge();
        // The count of 21452 messages is taken before the tap, so the start message can be read by
        // index.
        int sent = game_.Server.Received(21452).Count;
        Tap(b);
        WaitFor(GameSession.Anchor + "AirShipStartPanel/Info_StartBtn");
        GameSession.Click(GameSession.Anchor + "AirShipStartPanel/Info_StartBtn");
        // The start is done once the data holds challenge 1.
        Assert.True(GameSession.RunUntil(() => ship.CurrentChallenge == 1), "no challenge");
        JsonObject start = game_.Server.Received(21452)[sent];
        // The start request names this airship's building and challenge 1.
        Assert.Equal(id, (int)start["buildId"]);
        Assert.Equal(1, (int)start["barrierId"]);
        WaitGone(GameSession.Anchor + "AirShipStartPanel/Info_StartBtn");
        return ship;
    }

    [Fact]
    public void AirShipChallengeStartedItsBoxLoadedAndTheGoodsDeliveredForStars()
    {
        int[] bag = Bag();
        // Loading a box answers with 10 coins and 2 experience gained and 2 crops spent.
        game_.Server.SetReply(21453, new JsonObject { ["rewardInfo"] = new JsonArray(Item(101, 10), Item(100003, 2)), ["costInfo"] = new JsonArray(Item(1001, 2)) });
        // Delivering answers with 3 stars.
        game_.Server.SetReply(21454, new JsonObject { ["starLevel"] = 3 });
        try
        {
            // Exactly the 2 crops the box needs.
            KnapsackManager.Instance.Reward(1001, 2 - KnapsackManager.Instance.GetItemNum(1001));
            int coins = KnapsackManager.Instance.GetCoin();
            // Building 17 is this test's airship, and the restart test uses 18, so each works on
            // its own ship.
            AirShipBuildingData ship = StartAirShip(17);
            Transform box = GameSession.Find(AirFront + "Info_Front_Top_Box_Grid").transform.GetChild(0);
            // The middle panel's remaining label reads 3.
            Assert.Equal("3", GameSession.Text(Air + "Info_Middle_Panel/Info_Middle_RemainTable/Info_Middle_RemainLabel"));
            // The deliver button's collider is off while a box is still unloaded.
            Assert.False(GameSession.Find(AirFront + "Info_Front_DeliverBtn").GetComponent<Collider>().enabled);

            // The box shows what it pays and takes the crops.
            Click(box);
            // The first box opens its info window with the box's pay.
            WaitFor(BoxInfo + "PutBtn");
            Assert.Equal("10", GameSession.Text(BoxInfo + "CoinLabel"));
            Assert.Equal("2", GameSession.Text(BoxInfo + "ExpLabel"));
            int sent = game_.Server.Received(21453).Count;
            GameSession.Click(BoxInfo + "PutBtn");
            Assert.True(GameSession.RunUntil(() => ship.GetBoxById(1).IsLoad), "not loaded");
            // The load request names the box's orderId.
            Assert.Equal(1, (int)game_.Server.Received(21453)[sent]["orderId"]);
            Assert.Equal(0, KnapsackManager.Instance.GetItemNum(1001));
            // Loading paid the box's 10 coins and took both crops.
            Assert.Equal(coins + 10, KnapsackManager.Instance.GetCoin());

            // All boxes loaded: the goods go, for the stars the server gives, and the ship flies.
            GameSession.Click(AirFront + "Info_Front_DeliverBtn");
            // With every box loaded, delivery sends the goods and the ship flies.
            Assert.True(GameSession.RunUntil(() => ship.Current == AirShipState.Fly), "not flying");
            Assert.Equal(3, ship.StarCount);
            // The last delivery message names challenge 1.
            Assert.Equal(1, (int)game_.Server.Received(21454)[game_.Server.Received(21454).Count - 1]["barrierId"]);
            // The airship panel closes as the ship flies.
            WaitGone(Air + "CloseBtn");
        }
        finally
        {
            game_.Server.SetReply(21452, null);
            game_.Server.SetReply(21453, null);
            game_.Server.SetReply(21454, null);
            // GiveBack returns the 2 crops and the coins.
            GiveBack(bag);
        }
    }

    [Fact]
    public void AirShip_ABoxShortOfGoodsIsNotLoadedAndARestartSpendsOneAndOffersTheStartAgain()
    {
        int[] bag = Bag();
        try
        {
            // One crop against the box's need of two.
            KnapsackManager.Instance.Reward(1001, 1 - KnapsackManager.Instance.GetItemNum(1001));
            AirShipBuildingData ship = StartAirShip(18);
            Click(GameSession.Find(AirFront + "Info_Front_Top_Box_Grid").transform.GetChild(0));
            WaitFor(BoxInfo + "PutBtn");
            int sent = game_.Server.Received(21453).Count;
            GameSession.Click(BoxInfo + "PutBtn");
            WaitFor(Buy + "ConfirmBtn");
            // The price panel asks for the one missing crop.
            Assert.Equal("1", GameSession.Text(Buy + "ResGrid/00/NumLabel"));
            GameSession.Click(GameSession.Anchor + "MaskPanel/Mask");
            WaitGone(Buy + "ConfirmBtn");
            GameSession.Run(1);
            // No load message was sent, and the box stays unloaded.
            Assert.Equal(sent, game_.Server.Received(21453).Count);
            Assert.False(ship.GetBoxById(1).IsLoad);

            int restarts = game_.Server.Received(21455).Count;
            // Restart asks first in the info dialog.
            GameSession.Click(Air + "Info_Middle_Panel/Info_Middle_RestartBtn");
            WaitFor(Dlg + "info_content_label");
            Assert.Equal("Start the challenge again?", GameSession.Text(Dlg + "info_content_label"));
            GameSession.Click(Dlg + "DlgGrid/info_confirm_btn");
            WaitFor(GameSession.Anchor + "AirShipStartPanel/Info_StartBtn");
            // One restart message was sent, and the challenge is back at 0 with 2 restarts left.
            Assert.Equal(restarts + 1, game_.Server.Received(21455).Count);
            Assert.Equal(0, ship.CurrentChallenge);
            Assert.Equal(2, ship.ResumeTimes);
            // The box's window, left open over the restart, went with the boxes.
            Assert.False(Shown(BoxInfo + "PutBtn"));
            // Leaving the start closes the airship.
            GameSession.Click(GameSession.Anchor + "AirShipStartPanel/CloseBtn");
            // Closing the start panel also closes the airship panel, so nothing is left open for
            // the next test.
            WaitGone(Air + "CloseBtn");
        }
        finally
        {
            // Only the start reply was set here, and it is the one reset.
            game_.Server.SetReply(21452, null);
            GiveBack(bag);
        }
    }

    [Fact]
    public void WorldMap_AnExplorationSpendsACountAndItsFindIsPickedUpForItsReward()
    {
        int[] bag = Bag();
        long now = GameManager.GetInstance().GetCurrentTime();
        // Event type 1, a find worth experience, in map 1 at (40, 40).
        game_.Server.SetReply(21606, new JsonObject
        {
            ["exploreInfo"] = new JsonObject { ["eventInfo"] = new JsonObject { ["eventType"] = 1, ["mapType"] = 1, ["posX"] = 40, ["posY"] = 40 } }
        });
        // Picking the find up gives 7 experience.
        game_.Server.SetReply(21607, new JsonObject { ["rewardInfo"] = new JsonArray(Item(100003, 7)) });
        try
        {
            EnterThePacific();
            int exp = KnapsackManager.Instance.GetExp();
            // Three explorations to begin with, and one is spent per exploration.
            Assert.Equal(3, TimesManager.Instance.GetEnergyTimes(EnergyTimesType.Explore).CurTimes());
            GameSession.Click(WorldMap + "ExploreBtn");
            // The exploration is done once its find exists in the scene.
            Assert.True(GameSession.RunUntil(() => WorldMapManager.Instance.Explore.Entity != null), "nothing found");
            Assert.Equal(ExploreType.Exp, WorldMapManager.Instance.Explore.Type);
            Assert.Equal(2, TimesManager.Instance.GetEnergyTimes(EnergyTimesType.Explore).CurTimes());
            // Another exploration waits for this find.
            GameManager.GetInstance().SetCurrentTime(GameManager.GetInstance().GetCurrentTime() + 3);
            // The clock has moved three seconds. The first find is still waiting, and this press
            // gives only a tip.
            GameSession.Click(WorldMap + "ExploreBtn");
            Assert.Equal("The ship is exploring.", LastTip());

            GameObject find = WorldMapManager.Instance.Explore.Entity;
            // The reply's (40, 40) places the find at local (10, 0, 10).
            Assert.Equal(new Vector3(10, 0, 10), find.transform.localPosition);
            Tap(find);
            // Tapping the find pays the 7 experience and clears the pending exploration.
            Assert.True(GameSession.RunUntil(() => KnapsackManager.Instance.GetExp() == exp + 7), "no reward");
            Assert.True(WorldMapManager.Instance.Explore.IsNull);
            // Unity reports a destroyed object as equal to null, so this waits for the find to be
            // destroyed.
            Assert.True(GameSession.RunUntil(() => find == null), "the find stayed");
        }
        finally
        {
            game_.Server.SetReply(21606, null);
            game_.Server.SetReply(21607, null);
            GoHome();
            GiveBack(bag);
        }
    }

    [Fact]
    public void WorldMap_AChestFoundIsOpenedAndItsRouletteSpunForTheDrawnReward()
    {
        const string Wheel = GameSession.Anchor + "RoulettePanel/";
        int[] bag = Bag();
        long now = GameManager.GetInstance().GetCurrentTime();
        // Event type 2 is the chest at (-40, 40) with its id, an hour to expire and no other
        // players.
        game_.Server.SetReply(21606, new JsonObject
        {
            ["exploreInfo"] = new JsonObject { ["eventInfo"] = new JsonObject
            {
                ["eventType"] = 2, ["mapType"] = 1, ["posX"] = -40, ["posY"] = 40,
                ["exploreInfo"] = new JsonObject { ["id"] = "box-1", ["x"] = -40, ["y"] = 40, ["invalidTime"] = now + 3600, ["gpIds"] = new JsonArray() }
            } }
        });
        JsonArray prizes = new JsonArray();
        for (int i = 0; i < 6; i++)
        {
            // The prizes are 10, 20, 30, 40, 50 and 60 coins, as 10 × (i + 1).
            prizes.Add(Item(101, 10 * (i + 1)));
        }
        // rewardSub 2 picks index 2 of the prizes: 10 × (2 + 1) = 30 coins.
        game_.Server.SetReply(21607, new JsonObject { ["boxInfo"] = prizes, ["rewardSub"] = 2 });
        try
        {
            EnterThePacific();
            int coins = KnapsackManager.Instance.GetCoin();
            GameSession.Click(WorldMap + "ExploreBtn");
            Assert.True(GameSession.RunUntil(() => WorldMapManager.Instance.Explore.Entity != null), "nothing found");
            Assert.Equal(ExploreType.Box, WorldMapManager.Instance.Explore.Type);
            GameObject chest = WorldMapManager.Instance.Explore.Entity;
            Tap(chest);
            WaitFor(Wheel + "Roulette");
            // Opening the chest clears the pending exploration before the wheel is spun.
            Assert.True(WorldMapManager.Instance.Explore.IsNull);
            // Eight cells: the six prizes, a chest and a pirate.
            Assert.Equal(8, GameSession.Find(Wheel + "Roulette_Out/RewardGrid").GetComponent<UIArcGrid>().transform.childCount - 1);
            // One press spins the wheel.
            GameSession.Click(Wheel + "Roulette");
            // The wheel stops on the third prize, 30 coins.
            WaitFor(GameSession.Anchor + "RewardListPanel/ConfirmBtn");
            // The wheel is gone once the reward list appears.
            Assert.Null(GameSession.Find(Wheel + "Roulette"));
            // The reward list shows the drawn 30 coins, and they are paid on confirm.
            Assert.Equal("30", GameSession.Text(GameSession.Anchor + "RewardListPanel/RewardGrid/00/NumLabel"));
            GameSession.Click(GameSession.Anchor + "RewardListPanel/ConfirmBtn");
            Assert.True(GameSession.RunUntil(() => KnapsackManager.Instance.GetCoin() == coins + 30), "the prize was not paid");
        }
        finally
        {
            game_.Server.SetReply(21606, null);
            game_.Server.SetReply(21607, null);
            GoHome();
            GiveBack(bag);
        }
    }

    [Fact]
    public void WorldMap_ASailorInNeedIsHelpedWithCropsForCoins()
    {
        const string Panel = GameSession.Anchor + "ExploreHelpPanel/";
        int[] bag = Bag();
        // Event type 3 is the sailor, who asks for 2 crops and pays 20 coins.
        game_.Server.SetReply(21606, new JsonObject
        {
            ["exploreInfo"] = new JsonObject { ["eventInfo"] = new JsonObject
            {
                ["eventType"] = 3, ["mapType"] = 1, ["posX"] = 40, ["posY"] = -40,
                ["exploreInfo"] = new JsonObject { ["exploreHelpId"] = 1, ["exploreHelpCost"] = new JsonArray(Item(1001, 2)), ["exploreHelpReward"] = new JsonArray(Item(101, 20)) }
            } }
        });
        try
        {
            EnterThePacific();
            // Exactly the 2 crops asked, so the demand shows "2/2" and is met.
            KnapsackManager.Instance.Reward(1001, 2 - KnapsackManager.Instance.GetItemNum(1001));
            int coins = KnapsackManager.Instance.GetCoin();
            GameSession.Click(WorldMap + "ExploreBtn");
            Assert.True(GameSession.RunUntil(() => WorldMapManager.Instance.Explore.Entity != null), "nothing found");
            GameObject sailor = WorldMapManager.Instance.Explore.Entity;
            Tap(sailor);
            WaitFor(Panel + "HelpBtn");
            // The sailor's line appears over time, so the test waits for it.
            Assert.True(GameSession.RunUntil(() => GameSession.Text(Panel + "TalkCtrl/Talk_Label") == "Captain, can you lend a hand?"), "the sailor says nothing");
            Assert.Equal("2/2", GameSession.Text(Panel + "Demand_Grid/00/NumLabel"));
            Assert.Equal("X20", GameSession.Text(Panel + "Reward_Grid/00/NumLabel"));
            int sent = game_.Server.Received(21607).Count;
            GameSession.Click(Panel + "HelpBtn");
            Assert.True(GameSession.RunUntil(() => KnapsackManager.Instance.GetCoin() == coins + 20), "not paid");
            // The reply message flags that help was given.
            Assert.True((bool)game_.Server.Received(21607)[sent]["isHelp"]);
            Assert.Equal(0, KnapsackManager.Instance.GetItemNum(1001));
            WaitGone(Panel + "HelpBtn");
            Assert.True(WorldMapManager.Instance.Explore.IsNull);
            // Once helped, the sailor is cleared from the exploration and destroyed.
            Assert.True(GameSession.RunUntil(() => sailor == null), "the sailor stayed");
        }
        finally
        {
            game_.Server.SetReply(21606, null);
            GoHome();
            GiveBack(bag);
        }
    }

    [Fact]
    public void WorldMap_TheShipToSailIsChosenFromTheProfileAndAShipAboveTheLevelStaysLocked()
    {
        const string Info = GameSession.Anchor + "PlayerInfoPanel/Info/";
        const string Chooser = GameSession.Anchor + "WorldShipPanel/";
        // The HUD's player icon opens the profile, and its Ship entry opens the ship chooser.
        GameSession.Click(GameSession.Anchor + "MainPanel/FrontPanel/TL_Icon_Panel/IconPrefab");
        WaitFor(Info + "Ship");
        GameSession.Click(Info + "Ship");
        // The pages turn in to the first, with ships 1 and 2; ship 2 opens at level 3.
        Assert.True(GameSession.RunUntil(() => GameSession.Find(Chooser + "AnimMaskPanel") == null), "the pages did not turn in");
        // The first page of the chooser shows ship 1 on the left and ship 2 on the right.
        Transform left = GameSession.Find(Chooser + "C_L/C_L_Anchor/ShipScrpit").transform;
        Transform right = GameSession.Find(Chooser + "C_R/C_R_Anchor/ShipScrpit").transform;
        Assert.Equal("Sloop", left.Find("NameLabel").GetComponent<UILabel>().text);
        Assert.Equal("Schooner", right.Find("NameLabel").GetComponent<UILabel>().text);
        // Ship 2 is above the player's level, so its select button is hidden and its lock shown.
        Assert.False(right.Find("SelectBtn").gameObject.activeSelf);
        Assert.True(right.Find("LockBtn").gameObject.activeSelf);

        // The count of 21616 messages is taken before selecting, to read the choice by index.
        int sent = game_.Server.Received(21616).Count;
        Click(left.Find("SelectBtn"));
        Assert.True(GameSession.RunUntil(() => game_.Server.Received(21616).Count > sent), "not chosen");
        Assert.Equal(1, (int)game_.Server.Received(21616)[sent]["id"]);
        WaitGone(Chooser + "CloseBtn");
        // The choice sends ship id 1, and the world map keeps it as its ship.
        Assert.Equal(1, WorldMapManager.Instance.ShipID);
        GameSession.Click(GameSession.Anchor + "PlayerInfoPanel/CloseBtn");
        WaitGone(Info + "Ship");
    }

    [Fact]
    public void WorldMap_APirateFoundIsCrusadedByTheCrewChosenFromTheIslandsWorkersForItsReward()
    {
        const string Panel = GameSession.Anchor + "ExplorePiratePanel/";
        int[] bag = Bag();
        long now = GameManager.GetInstance().GetCurrentTime();
        // Event type 4 is the pirate at (-40, -40). It has no crew, no crusade under way, expires
        // in an hour and pays 50 coins.
        game_.Server.SetReply(21606, new JsonObject
        {
            ["exploreInfo"] = new JsonObject { ["eventInfo"] = new JsonObject
            {
                ["eventType"] = 4, ["mapType"] = 1, ["posX"] = -40, ["posY"] = -40,
                ["exploreInfo"] = new JsonObject
                {
                    ["id"] = "pirate-1", ["configId"] = 1, ["mapType"] = 1, ["x"] = -40, ["y"] = -40, ["heroList"] = new JsonArray(), ["isWorld"] = 0,
                    ["invalidTime"] = now + 3600, ["crusadeEndTime"] = 0, ["gpIds"] = new JsonArray(), ["rewardInfo"] = new JsonArray(Item(101, 50))
                }
            } }
        });
        try
        {
            EnterThePacific();
            GameSession.Click(WorldMap + "ExploreBtn");
            Assert.True(GameSession.RunUntil(() => WorldMapManager.Instance.Explore.Entity != null), "nothing found");
            GameObject pirate = WorldMapManager.Instance.Explore.Entity;
            Tap(pirate);
            WaitFor(Panel + "CrusadeBtn");
            // The crusade's duration is shown as four hours, and the reward is grey until a crew
            // is chosen.
            Assert.Equal("(04:00:00)", GameSession.Text(Panel + "Crusade_Time_Label"));
            Assert.Equal("X50", GameSession.Text(Panel + "RewardGrid/00/Gray/NumLabel"));
            // No crew, no crusade.
            int sent = game_.Server.Received(21613).Count;
            // With no crew chosen the crusade button sends nothing, which the half-second wait and
            // the unchanged count show.
            GameSession.Click(Panel + "CrusadeBtn");
            GameSession.Run(0.5f);
            Assert.Equal(sent, game_.Server.Received(21613).Count);

            // The island's worker (building 15) joins the crew and sets out.
            Click(GameSession.Find(Panel + "RoleGrid/00").transform);
            // Choosing the first worker fills the first crew slot.
            GameSession.Run(0.5f);
            Assert.True(GameSession.Find(Panel + "SelectedRoleGrid/00/Icon_Sprite").activeSelf);
            // One crew member earns the first reward.
            Assert.Equal("X50", GameSession.Text(Panel + "RewardGrid/00/Light/NumLabel"));
            // With the 50-coin reward now shown lit, the crusade can set out.
            GameSession.Click(Panel + "CrusadeBtn");
            Assert.True(GameSession.RunUntil(() => game_.Server.Received(21613).Count > sent), "no crusade");
            JsonObject crusade = game_.Server.Received(21613)[sent];
            Assert.Equal("pirate-1", (string)crusade["id"]);
            // The request names pirate-1 and, as the crew, building 15.
            Assert.Equal(15, (int)crusade["heroList"][0]);
            WaitGone(Panel + "CrusadeBtn");
            // The worker is now in battle, and the crusade panel is closed.
            Assert.True(WorldMapManager.Instance.IsRoleInBattle(15));

            // Its four hours are cut short for diamonds: the crew's reward comes in, tapped to
            // collect, and the pirate is gone.
            const string Reward = GameSession.Anchor + "ClickRewardPanel/RewardGrid/00";
            int coins = KnapsackManager.Instance.GetCoin();
            // A tap on the pirate under crusade asks, through the price panel, to cut its time
            // short.
            Tap(pirate);
            WaitFor(Buy + "ConfirmBtn");
            GameSession.Click(Buy + "ConfirmBtn");
            WaitFor(Reward);
            Assert.Equal("X50", GameSession.Text(Reward + "/NumLabel"));
            // The 50 coins are already paid when the reward panel shows. Tapping the reward closes
            // the panel, and the pirate is destroyed.
            Assert.Equal(coins + 50, KnapsackManager.Instance.GetCoin());
            GameSession.Click(Reward);
            WaitGone(GameSession.Anchor + "ClickRewardPanel");
            Assert.True(GameSession.RunUntil(() => pirate == null), "the pirate stayed");
        }
        finally
        {
            // The reply is cleared, the sea left, and the holdings restored, in that order.
            game_.Server.SetReply(21606, null);
            GoHome();
            GiveBack(bag);
        }
    }
}
