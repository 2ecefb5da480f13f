using System;
using Base;
using UnityEngine;
using Xunit;
using static GameSession;

/// <summary>
/// The island's own jobs: the construction centre's orders, the workers and their roles, and the
/// sea salvage, driven in the logged-in game as the player drives them.
/// </summary>
[Collection("Game")]
public class IslandTests
{
    private const string Centre = GameSession.Anchor + "ConstrCentrePanel/";
    private const string Order = Centre + "Order/";
    private const string Role = GameSession.Anchor + "RolePanel/";
    private const string Work = GameSession.Anchor + "RoleTaskPanel/";
    private const string Salvage = GameSession.Anchor + "RecoverPanel/";
    private readonly GameSession game_;

    public IslandTests(GameSession game)
    {
        game_ = game;
        Assert.True(GameSession.RunUntil(() => CloudAnimationController.Instance == null && BuildingManager.Instance.GetBuildingByID(14) != null), "the island is not placed");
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

    /// <summary>How many of the windows open are named so.</summary>
    private static int Windows(string name)
    {
        int n = 0;
        foreach (Transform t in GameSession.Find(GameSession.Anchor).transform)
        {
            n += t.name == name ? 1 : 0;
        }
        return n;
    }

    [Fact]
    public void AWindowOverTheIslandTakesATapOnTheIslandUnderIt()
    {
        // The centre's close-up: the tap lands on its backdrop, which closes it, and opens no
        // second one.
        OpenCentre();
        Tap(BuildingManager.Instance.GetBuildingByID(14));
        Closed(GameSession.Anchor + "ConstrCentrePanel");

        // The exchange's window, the view back over it (the close-ups move it): the tap does nothing.
        GameSession.Find("/CameraRig").transform.localPosition = new Vector3(3.75f, 0, -0.15f);
        Building market = BuildingManager.Instance.GetBuildingByID(11);
        Tap(market);
        GameSession.WaitFor(GameSession.Anchor + "ExchangePanel/CloseBtn");
        Tap(market);
        GameSession.Run(0.5f);
        Assert.Equal(1, Windows("ExchangePanel"));
        GameSession.Click(GameSession.Anchor + "ExchangePanel/CloseBtn");
        GameSession.WaitGone(GameSession.Anchor + "ExchangePanel");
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

    /// <summary>The chef's house, tapped until its panel shows (the first tap asks for its jobs).</summary>
    private RoleBuildingData Open(string panel)
    {
        view_ = ViewSize();
        Building b = BuildingManager.Instance.GetBuildingByID(15);
        Tap(b);
        Assert.True(GameSession.RunUntil(() => GameSession.Find(panel) != null && Mathf.Abs(ViewSize() - MultiTouch.Instance.ViewSizeMax) < 0.01f), "not shown: " + panel);
        return (RoleBuildingData)b.data;
    }

    /// <summary>The row of the panel's job list for a job.</summary>
    private static Transform Job(int index)
    {
        return GameSession.Find(Role + "Info_Task/Info_Task_Grid").transform.GetChild(index);
    }

    [Fact]
    public void AWorkerTakesAJobForItsCropAndFinishedForDiamondsGivesItsReward()
    {
        int[] bag = { Hold(1001, 1), KnapsackManager.Instance.GetCoin(), KnapsackManager.Instance.GetDiamond(), KnapsackManager.Instance.GetExp() };
        RoleBuildingData chef = Open(Role);
        Assert.True(Job(0).Find("ActionBtn").gameObject.activeInHierarchy);
        RoleWorkInfo job = chef.GetRoleWorkInfo(40051);
        int coins = job.Reward.GetItem(101).GetNum();
        Assert.Equal(coins.ToString(), Job(0).Find("KnapGrid").GetChild(0).Find("NumLabel").GetComponent<UILabel>().text);

        Assert.True(UICamera.Click(Job(0).Find("ActionBtn").gameObject));
        Closed(GameSession.Anchor + "RolePanel");
        Assert.Equal(RoleState.Work, chef.Current);
        Assert.Equal(40051, chef.WorkID);
        Assert.Equal(0, KnapsackManager.Instance.GetItemNum(1001));

        // Working, the house shows the time left and its price in diamonds.
        Open(Work);
        Assert.Equal("1", GameSession.Text(Work + "Info_CostBtn/Info_Cost_Num"));
        GameSession.Click(Work + "Info_CostBtn");
        Closed(GameSession.Anchor + "RoleTaskPanel");
        Assert.Equal(RoleState.Idle, chef.Current);
        Assert.Equal(bag[1] + coins, KnapsackManager.Instance.GetCoin());
        Assert.Equal(bag[2] - 1, KnapsackManager.Instance.GetDiamond());
        // The job done is offered again, rolled anew.
        Assert.NotSame(job, chef.GetRoleWorkInfo(40051));

        Hold(1001, bag[0]);
        Hold(101, bag[1]);
        Hold(102, bag[2]);
        Hold(100003, bag[3]);
    }

    [Fact]
    public void AWorkerIsRaisedALevelOnlyForItsCostAndGetsTwiceTheLevelsRewardAndItsNextJobUpToTheLast()
    {
        int[] bag = { KnapsackManager.Instance.GetCoin(), KnapsackManager.Instance.GetExp() };
        int env = EnvManager.Instance.EnvResult;
        RoleBuildingData chef = Open(Role);
        Assert.Equal(1, chef.Level);
        Assert.True(Job(1).Find("UpgradeBtn").gameObject.activeInHierarchy);
        Assert.False(Job(1).Find("ActionBtn").gameObject.activeInHierarchy);
        GameSession.Click(Role + "Info_UpgradeBtn");
        Assert.Equal("2", GameSession.Text(Role + "Info_Upgrade/Info_Upgrade_NextLevel"));
        Assert.Equal("100", GameSession.Find(Role + "Info_Upgrade/Info_UpgradeGrid").transform.GetChild(0).Find("NumLabel").GetComponent<UILabel>().text);

        // One coin short, the level is not bought.
        Hold(101, 99);
        GameSession.Click(Role + "Info_Upgrade/Info_Upgrade_Btn");
        Assert.True(GameSession.RunUntil(() => LackOfResController.Instance != null), "no offer of the missing coins");
        GameSession.Click(GameSession.Anchor + "MaskPanel/Mask");
        Assert.True(GameSession.RunUntil(() => LackOfResController.Instance == null));
        Assert.Equal(1, chef.Level);

        // With the coins: level 2, a step of environment, twice the level's 30 coins, and the
        // panel of the reward.
        Hold(101, 100);
        GameSession.Click(Role + "Info_Upgrade/Info_Upgrade_Btn");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(GameSession.Anchor + "RolePanel") == null));
        Assert.Equal(2, chef.Level);
        Assert.Equal(60, KnapsackManager.Instance.GetCoin());
        Assert.Equal(env + 1, EnvManager.Instance.EnvResult);
        // The upgrade's panel shows the level and its reward, and takes the close-up over from the
        // role's (1.5 s): closing it takes the camera back.
        const string Up = GameSession.Anchor + "RoleUpgradePanel/";
        Action<string, string> upgraded = (level, reward) =>
        {
            Assert.True(GameSession.RunUntil(() => GameSession.Find(Up + "Level") != null));
            Assert.Equal(level, GameSession.Text(Up + "Level"));
            Assert.Equal(reward, GameSession.Find(Up + "Info_SV/Info_Grid").transform.GetChild(0).Find("NumLabel").GetComponent<UILabel>().text);
            GameSession.Run(1.5f);
            GameSession.Click(GameSession.Anchor + "CloseUpMaskPanel/Box");
            Closed(GameSession.Anchor + "RoleUpgradePanel");
            Open(Role);
        };
        upgraded("2", "60");
        Assert.True(Job(1).Find("ActionBtn").gameObject.activeInHierarchy);

        // Level 3, the last: its reward shown, and a job of its own.
        Hold(101, 200);
        GameSession.Click(Role + "Info_UpgradeBtn");
        GameSession.Click(Role + "Info_Upgrade/Info_Upgrade_Btn");
        upgraded("3", "100");
        Assert.True(Job(2).Find("ActionBtn").gameObject.activeInHierarchy);
        GameSession.Click(GameSession.Anchor + "CloseUpMaskPanel/Box");
        Closed(GameSession.Anchor + "RolePanel");
        Hold(101, bag[0]);
        Hold(100003, bag[1]);
        EnvManager.Instance.AddEnvironment(-2);
    }

    /// <summary>The clock moved on by seconds, as the server's time sets it.</summary>
    private static void Later(long seconds)
    {
        GameManager.GetInstance().SetCurrentTime(GameManager.GetInstance().GetCurrentTime() + seconds);
    }

    [Fact]
    public void AWorkersJobRunsOutOfTimeShowsFinishedAndATapTakesOnlyItsReward()
    {
        int[] bag = { Hold(1001, 2), KnapsackManager.Instance.GetCoin(), KnapsackManager.Instance.GetExp() };
        RoleBuildingData chef = Open(Role);
        Assert.True(UICamera.Click(Job(0).Find("ActionBtn").gameObject));
        Closed(GameSession.Anchor + "RolePanel");
        Assert.Equal(1, KnapsackManager.Instance.GetItemNum(1001));
        int coins = chef.GetRoleWorkInfo(40051).Reward.GetItem(101).GetNum();
        try
        {
            Later(chef.WorkConfig.LimitTime);
            Assert.True(GameSession.RunUntil(() => chef.Current == RoleState.Finish), "the job did not finish");
            Assert.True(BuildingManager.Instance.GetBuildingByID(15).tipCtrl.gameObject.activeSelf);
            Tap(BuildingManager.Instance.GetBuildingByID(15));
            Assert.True(GameSession.RunUntil(() => chef.Current == RoleState.Idle));
            Assert.Equal(bag[1] + coins, KnapsackManager.Instance.GetCoin());
            // The crop was paid when the job was taken, not again now.
            Assert.Equal(1, KnapsackManager.Instance.GetItemNum(1001));
            Assert.Null(GameSession.Find(GameSession.Anchor + "RolePanel"));
        }
        finally
        {
            GameManager.GetInstance().SetCurrentTime(System.DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            Hold(1001, bag[0]);
            Hold(101, bag[1]);
            Hold(100003, bag[2]);
        }
    }

    /// <summary>
    /// The salvage trader with an offer, come ashore and waiting: the offer of the player's
    /// profile, or the next one, asked for as the end of the wait between offers does.
    /// </summary>
    private static RecoverBuildingData Trader()
    {
        RecoverBuildingData trader = (RecoverBuildingData)BuildingManager.Instance.GetBuildingByID(16).data;
        if (RecoverManager.Instance.IsNull)
        {
            RecoverManager.Instance.RequestRecover();
        }
        Assert.True(GameSession.RunUntil(() => trader.status == RecoverBuildingStatus.Idle), "the trader did not come");
        return trader;
    }

    private static void OpenSalvage()
    {
        Tap(BuildingManager.Instance.GetBuildingByID(16));
        Assert.True(GameSession.RunUntil(() => GameSession.Find(Salvage + "ConfirmBtn") != null), "no salvage offer");
    }

    [Fact]
    public void TheSalvageTraderTakesTheCropsHeAsksForHisCoinsAndLeavesUntilHisNextVisit()
    {
        RecoverBuildingData trader = Trader();
        KnapsackItem cost = RecoverManager.Instance.Cost.GetItems()[0];
        int coins = RecoverManager.Instance.Reward.GetItem(101).GetNum();
        int[] bag = { Hold(cost.GetItemType(), cost.GetNum()), KnapsackManager.Instance.GetCoin() };
        Transform tip = BuildingManager.Instance.GetBuildingByID(16).tipCtrl.transform;
        Assert.Equal(cost.GetNum().ToString(), tip.Find("Bg/NumLabel").GetComponent<UILabel>().text);

        OpenSalvage();
        Assert.Equal(coins.ToString(), GameSession.Text(Salvage + "RewardItem/NumLabel"));
        GameSession.Click(Salvage + "ConfirmBtn");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(GameSession.Anchor + "RecoverPanel") == null && RecoverManager.Instance.IsNull));
        Assert.Equal(0, KnapsackManager.Instance.GetItemNum(cost.GetItemType()));
        Assert.Equal(bag[1] + coins, KnapsackManager.Instance.GetCoin());
        // He walks off; the next offer is half a minute to a minute away.
        Assert.Equal(RecoverBuildingStatus.Hide, trader.status);
        Assert.InRange(RecoverManager.Instance.NextTime - GameManager.GetInstance().GetCurrentTime(), 25, 60);
        Assert.True(GameSession.RunUntil(() => !trader.ModelTrans.gameObject.activeSelf), "the trader did not leave");

        // Once his time has come, he is back with a new offer.
        Hold(cost.GetItemType(), bag[0]);
        Hold(101, bag[1]);
        try
        {
            Later(60);
            Assert.True(GameSession.RunUntil(() => trader.status == RecoverBuildingStatus.Idle, 800), "the trader did not come back");
            Assert.False(RecoverManager.Instance.IsNull);
        }
        finally
        {
            GameManager.GetInstance().SetCurrentTime(System.DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        }
    }

    [Fact]
    public void ASalvageOfferShortOfItsCropsIsRefusedAndOneTurnedDownSendsTheTraderAway()
    {
        RecoverBuildingData trader = Trader();
        KnapsackItem cost = RecoverManager.Instance.Cost.GetItems()[0];
        int had = Hold(cost.GetItemType(), cost.GetNum() - 1);
        int coins = KnapsackManager.Instance.GetCoin();
        OpenSalvage();
        GameSession.Click(Salvage + "ConfirmBtn");
        Assert.True(GameSession.RunUntil(() => LackOfResController.Instance != null), "no offer of the missing crops");
        GameSession.Click(GameSession.Anchor + "MaskPanel/Mask");
        Assert.True(GameSession.RunUntil(() => LackOfResController.Instance == null));
        Assert.False(RecoverManager.Instance.IsNull);
        Assert.Equal(cost.GetNum() - 1, KnapsackManager.Instance.GetItemNum(cost.GetItemType()));

        // Closed, the offer stays; turned down, it goes with nothing traded.
        GameSession.Click(Salvage + "CloseBtn");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(GameSession.Anchor + "RecoverPanel") == null));
        Assert.False(RecoverManager.Instance.IsNull);
        OpenSalvage();
        GameSession.Click(Salvage + "CancelBtn");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(GameSession.Anchor + "RecoverPanel") == null && RecoverManager.Instance.IsNull));
        Assert.Equal(RecoverBuildingStatus.Hide, trader.status);
        Assert.Equal(cost.GetNum() - 1, KnapsackManager.Instance.GetItemNum(cost.GetItemType()));
        Assert.Equal(coins, KnapsackManager.Instance.GetCoin());
        Hold(cost.GetItemType(), had);
    }
}
