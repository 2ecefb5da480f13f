using System;
using Base;
using UnityEngine;
using Xunit;

/// <summary>
/// The island's own jobs: the construction centre's orders, the workers and their roles, and the
/// sea salvage, driven in the logged-in game as the player drives them.
/// </summary>
[Collection("Game")]
public class IslandTests
{
    private const string Centre = GameSession.Anchor + "ConstrCentrePanel/";
    private const string Order = Centre + "Order/";
    private readonly GameSession game_;

    public IslandTests(GameSession game)
    {
        game_ = game;
        Assert.True(GameSession.RunUntil(() => CloudAnimationController.Instance == null && BuildingManager.Instance.GetBuildingByID(14) != null), "the island is not placed");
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

    /// <summary>Gives the player count of item type, and hands back what it took to do so.</summary>
    private static int Hold(int type, int count)
    {
        int had = KnapsackManager.Instance.GetItemNum(type);
        KnapsackManager.Instance.Reward(type, count - had);
        return had;
    }

    private static float ViewSize()
    {
        return MultiTouch.Instance.cameraMove.viewSizeTrans.localPosition.z;
    }

    /// <summary>The camera's zoom before a screen closed up on a building.</summary>
    private float view_;

    /// <summary>The screen at path has gone, and the camera has come back from its close-up.</summary>
    private void Closed(string path)
    {
        Assert.True(GameSession.RunUntil(() => GameSession.Find(path) == null && Mathf.Abs(ViewSize() - view_) < 0.01f), "not closed: " + path);
    }

    private ConstrCentreBuildingData OpenCentre()
    {
        view_ = ViewSize();
        Building b = BuildingManager.Instance.GetBuildingByID(14);
        Tap(b);
        // The camera closes up on the centre while the panel opens.
        Assert.True(GameSession.RunUntil(() => GameSession.Find(Order + "OrderInfo/TradingBtn") != null && Mathf.Abs(ViewSize() - MultiTouch.Instance.ViewSizeMax) < 0.01f), "no construction centre");
        return (ConstrCentreBuildingData)b.data;
    }

    [Fact]
    public void AConstructionCentreOrderPaidWithItsCropsGivesItsRewardAndANewOrder()
    {
        ConstrCentreOrderInfo order = ((ConstrCentreBuildingData)BuildingManager.Instance.GetBuildingByID(14).data).InfoDic[1];
        int need = order.Cost.GetItem(1001).GetNum();
        int crops = Hold(1001, need);
        int coins = KnapsackManager.Instance.GetCoin();
        int exp = KnapsackManager.Instance.GetExp();
        ConstrCentreBuildingData centre = OpenCentre();
        int reward = order.Reward.GetItem(101).GetNum();
        Assert.Equal(reward.ToString(), GameSession.Text(Centre + "OrderGrid/00/Normal/Grid/Reward_Coin/NumLabel"));
        Assert.NotNull(GameSession.Find(Centre + "OrderGrid/00/Normal/Completed"));
        Assert.Equal(need + "/" + need, GameSession.Text(Order + "OrderInfo/CostGrid/00/NumLabel"));

        int sent = game_.Server.Received(21942).Count;
        GameSession.Click(Order + "OrderInfo/TradingBtn");
        Closed(GameSession.Anchor + "ConstrCentrePanel");
        Assert.Equal(0, KnapsackManager.Instance.GetItemNum(1001));
        Assert.Equal(coins + reward, KnapsackManager.Instance.GetCoin());
        // The next order, made for the experience after this one, is what the centre now holds.
        Assert.True(centre.IsFlying);
        Assert.False(order.IsEmpty);
        Assert.Equal(1, order.ID);
        Assert.True(GameSession.RunUntil(() => game_.Server.Received(21942).Count > sent, 400));
        Assert.Equal(order.Cost.GetItems()[0].GetNum(), (int)game_.Server.Received(21942)[sent]["newTaskInfo"]["costInfo"][0]["num"]);
        Assert.True(GameSession.RunUntil(() => !centre.IsFlying), "the delivery did not land");

        Hold(1001, crops);
        Hold(100003, exp);
        KnapsackManager.Instance.Cost(101, reward);
    }

    [Fact]
    public void AnOrderShortOfCropsStaysAndADeletedOrderWaitsItsCooldownUnlessDiamondsRefillIt()
    {
        const string Dlg = "/UI Root/Camera/InfoDlg/";
        ConstrCentreOrderInfo order = ((ConstrCentreBuildingData)BuildingManager.Instance.GetBuildingByID(14).data).InfoDic[1];
        int crops = Hold(1001, order.Cost.GetItem(1001).GetNum() - 1);
        int diamonds = KnapsackManager.Instance.GetDiamond();
        OpenCentre();
        Assert.Null(GameSession.Find(Centre + "OrderGrid/00/Normal/Completed"));
        GameSession.Click(Order + "OrderInfo/TradingBtn");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(GameSession.Anchor + "ResListPanel/ConfirmBtn") != null), "no offer of the missing crop");
        GameSession.Click(GameSession.Anchor + "MaskPanel/Mask");
        Assert.True(GameSession.RunUntil(() => LackOfResController.Instance == null));
        Assert.Equal(order.Cost.GetItem(1001).GetNum() - 1, KnapsackManager.Instance.GetItemNum(1001));
        Assert.NotNull(GameSession.Find(Order + "OrderInfo/TradingBtn"));

        // Deleted, the order is empty until the first cooldown (600 s) has passed.
        GameSession.Click(Order + "OrderInfo/Order_DeleteBtn");
        GameSession.Click(Dlg + "DlgGrid/info_confirm_btn");
        Assert.True(GameSession.RunUntil(() => order.IsEmpty && GameSession.Find(Order + "RefreshInfo/RefreshBtn") != null));
        Assert.InRange(order.RefreshTime - GameManager.GetInstance().GetCurrentTime(), 595, 600);
        Assert.Equal(1, order.Times);
        Assert.Null(GameSession.Find(Order + "OrderInfo"));
        Assert.True(GameSession.RunUntil(() => GameSession.Text(Order + "RefreshInfo/RefreshBtn/RefreshCostLabel") == "1"));

        // A diamond fills it at once.
        GameSession.Click(Order + "RefreshInfo/RefreshBtn");
        Assert.True(GameSession.RunUntil(() => !order.IsEmpty && GameSession.Find(Order + "OrderInfo/TradingBtn") != null));
        Assert.Equal(diamonds - 1, KnapsackManager.Instance.GetDiamond());
        GameSession.Click(GameSession.Anchor + "CloseUpMaskPanel/Box");
        Closed(GameSession.Anchor + "ConstrCentrePanel");
        KnapsackManager.Instance.Reward(102, 1);
        Hold(1001, crops);
    }
}
