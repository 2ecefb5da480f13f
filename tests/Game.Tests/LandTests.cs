using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Base;
using UnityEngine;
using Xunit;
using static GameSession;

/// <summary>
/// The island's land: locked areas unlocked for their cost, obstacles cleared, animals and
/// balloons, driven in the logged-in game as the player drives them (taps on the island).
/// </summary>
[Collection("Game")]
public class LandTests
{
    private const string Unlock = GameSession.Anchor + "MainPanel/MidPanel/LandUnlockPanel/";
    private const string Clear = GameSession.Anchor + "MainPanel/MidPanel/ClearObstaclePanel/";
    private readonly GameSession game_;

    public LandTests(GameSession game)
    {
        game_ = game;
        Assert.True(GameSession.RunUntil(() => CloudAnimationController.Instance == null), "the clouds did not open");
    }

    private static void TapArea(int areaId)
    {
        Tap(GameSession.Find("/Scene/islandSlide/area" + areaId + "/Land").transform.position);
        GameSession.Run(0.4f);
    }

    private static int Coins()
    {
        return KnapsackManager.Instance.GetItemNum(101);
    }

    [Fact]
    public void LockedLandIsUnlockedForItsCost()
    {
        int coins = Coins();
        int develop = EnvManager.Instance.Develop;
        TapArea(1);
        Assert.Equal("Development +3", GameSession.Text(Unlock + "Unlock/Unlock_Table/Unlock_Desc"));
        Assert.Equal(coins + "/200", GameSession.Text(Unlock + "Unlock/Unlock_Table/CostGrid/00/NumLabel"));
        Assert.Null(GameSession.Find(Unlock + "Lock"));

        GameSession.Click(Unlock + "Unlock/Unlock_Btn");
        Assert.Null(GameSession.Find(Unlock));
        Assert.True(LandUnlockManager.Instance.IsUnlock(1));
        Assert.Equal(coins - 200, Coins());
        Assert.Equal(develop + 3, EnvManager.Instance.Develop);
        GameSession.Run(0.1f);
        Assert.Null(GameSession.Find("/Scene/islandSlide/area1"));
        Assert.Equal(1, (int)game_.Sent(21122)[0]["areaId"]);

        KnapsackManager.Instance.Reward(101, 200);
        EnvManager.Instance.AddDevelop(-3);
    }

    [Fact]
    public void LandBeyondTheLevelOrTheCoinsStaysLocked()
    {
        // Area 4 opens at level 2: the tap tells the level and offers no unlock.
        TapArea(4);
        Assert.Equal("Reach level 2 to unlock this land.", GameSession.Text(Unlock + "Lock/Content"));
        Assert.Null(GameSession.Find(Unlock + "Unlock"));

        // Area 3 costs more coins than the player has: the shortfall in diamonds shows, and the
        // confirmation offers to buy what is missing instead of unlocking.
        int coins = Coins();
        TapArea(3);
        Assert.Null(GameSession.Find(Unlock + "Lock"));
        Assert.Equal(((100000 - coins + 9) / 10).ToString(), GameSession.Text(Unlock + "Unlock/Unlock_Btn/LackNumLabel"));
        GameSession.Click(Unlock + "Unlock/Unlock_Btn");
        Assert.NotNull(LackOfResController.Instance);
        GameSession.Click(GameSession.Anchor + "MaskPanel/Mask");
        Assert.True(GameSession.RunUntil(() => LackOfResController.Instance == null));
        Assert.False(LandUnlockManager.Instance.IsUnlock(3));
        Assert.Equal(coins, Coins());
        Assert.DoesNotContain(game_.Sent(21122), c => (int)c["areaId"] != 1);
    }

    /// <summary>The obstacle of the area with the id (the obstacles of area 2 lie at z 8).</summary>
    private static Obstacle FindObstacle(int id)
    {
        foreach (Transform t in GameSession.Find("/Scene/Obstacle").transform)
        {
            Obstacle o = BaseBehavior.GetControllerObj<Obstacle>(t.gameObject);
            if (o.data.Id == id && t.position.z > 5)
            {
                return o;
            }
        }
        return null;
    }

    /// <summary>The obstacle tapped, its tool's cost shown, and the tool's coin dragged onto it.</summary>
    private static string TapAndDragOnto(Obstacle o)
    {
        Transform plane = MultiTouch.Instance.cameraMove.planeTrans;
        Vector3 view = plane.localPosition;
        Tap(o.transform.position);
        string cost = GameSession.Text(Clear + "ClearObstacle_Res/NumLabel");
        GameSession.DragOver(GameSession.Find(Clear + "ClearObstacle_Res/Icon"), o.gameObject);
        GameSession.Run(0.1f);
        // The finger that goes on once the coin is let go pans the island: the view is put back for the tests after.
        plane.localPosition = view;
        return cost;
    }

    [Fact]
    public void ObstacleIsClearedForItsCost()
    {
        int coins = Coins();
        int exp = KnapsackManager.Instance.GetItemNum(100003);
        Assert.Equal("10", TapAndDragOnto(FindObstacle(1)));
        Assert.Null(GameSession.Find(Clear));
        Assert.Null(FindObstacle(1));
        Assert.DoesNotContain(1, LandUnlockManager.Instance.GetAreaInfo(2).ObstacleList);
        Assert.Equal(coins - 10, Coins());
        Assert.Equal(exp + 2, KnapsackManager.Instance.GetItemNum(100003));
        JsonObject sent = game_.Server.Received(21123)[0];
        Assert.Equal(2, (int)sent["areaId"]);
        Assert.Equal(1, (int)sent["id"]);

        KnapsackManager.Instance.Reward(101, 10);
        KnapsackManager.Instance.Cost(100003, 2);
    }

    [Fact]
    public void ObstacleIsNotClearedWithoutItsCoins()
    {
        int coins = Coins();
        KnapsackManager.Instance.Cost(101, coins - 5);
        TapAndDragOnto(FindObstacle(2));
        // The coins missing are offered for diamonds; the obstacle stays.
        Assert.NotNull(LackOfResController.Instance);
        GameSession.Click(GameSession.Anchor + "MaskPanel/Mask");
        Assert.True(GameSession.RunUntil(() => LackOfResController.Instance == null));
        Assert.NotNull(FindObstacle(2));
        Assert.Contains(2, LandUnlockManager.Instance.GetAreaInfo(2).ObstacleList);
        Assert.Equal(5, Coins());
        Assert.DoesNotContain(game_.Server.Received(21123), c => (int)c["id"] == 2);

        KnapsackManager.Instance.Reward(101, coins - 5);
    }

    /// <summary>The server's push of an animal due at the time, at cell (x, 9).</summary>
    private static void PushAnimal(string id, long time, int x)
    {
        new SocketNetCommand(20007, json => { }).Response("{\"sc\":0,\"msg\":[{\"type\":5,\"id\":\"" + id + "\",\"time\":" + time
            + ",\"configId\":1,\"positionX\":" + x + ",\"positionY\":0,\"positionZ\":9}]}");
        GameSession.Run(0.3f);
    }

    /// <summary>The animal of the id on the island, if any.</summary>
    private static Animal FindAnimal(string id)
    {
        foreach (Transform t in GameSession.Find("/Scene/Animal").transform)
        {
            Animal a = BaseBehavior.GetControllerObj<Animal>(t.gameObject);
            if (a.info.StrID == id)
            {
                return a;
            }
        }
        return null;
    }

    /// <summary>The animal tapped, the server answering with the fields.</summary>
    private void Catch(Animal a, string reply)
    {
        game_.Server.SetReply(21902, (JsonObject)JsonNode.Parse(reply));
        Tap(a.transform.position);
        GameSession.Run(0.3f);
        game_.Server.SetReply(21902, null);
    }

    [Fact]
    public void AnimalIsCaughtForItsReward()
    {
        PushAnimal("a1", GameManager.GetInstance().GetCurrentTime(), 4);
        Animal a = FindAnimal("a1");
        Assert.NotNull(a);

        int coins = Coins();
        Catch(a, "{\"rewardInfo\": [{\"type\": 101, \"num\": 20}], \"animalInfo\": {}}");
        Assert.Null(FindAnimal("a1"));
        Assert.False(DropAnimalManager.Instance.animalInfoDict.ContainsKey("a1"));
        Assert.Equal(coins + 20, Coins());
        JsonObject sent = game_.Server.Received(21902).Find(c => (string)c["id"] == "a1");
        Assert.Equal(1, (int)sent["configId"]);
        KnapsackManager.Instance.Cost(101, 20);
    }

    [Fact]
    public void AnimalComesAtItsTimeAndOneTheServerLostIsLeft()
    {
        // An animal due in half a minute is not there before its time, and comes when it is due.
        PushAnimal("a2", GameManager.GetInstance().GetCurrentTime() + 30, 6);
        Assert.Null(FindAnimal("a2"));
        GameManager.GetInstance().SetCurrentTime(GameManager.GetInstance().GetCurrentTime() + 31);
        for (int i = 0; i < 31; i++)
        {
            Frames.Step(1);
        }
        GameManager.GetInstance().SetCurrentTime(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        Animal a = FindAnimal("a2");
        Assert.NotNull(a);

        // The server no longer has it: the player is told, and it stays to be caught again.
        Catch(a, "{\"sc\": 2501}");
        Assert.Equal("The animal has gone.", LastTip());
        Assert.NotNull(FindAnimal("a2"));
        Catch(a, "{\"animalInfo\": {}}");
        Assert.Null(FindAnimal("a2"));
    }

    /// <summary>A friend's balloon pushed by the server (push 7).</summary>
    private void PushBalloon(string id)
    {
        game_.Push("{\"type\":7,\"id\":\"" + id + "\",\"gpId\":\"20001\",\"name\":\"Ann\",\"icon\":\"1\"}");
        GameSession.Run(0.1f);
    }

    [Fact]
    public void BalloonOfAFriendIsCollectedForItsReward()
    {
        PushBalloon("b1");
        // A balloon already on the island is not placed twice.
        PushBalloon("b1");
        Assert.Equal(1, GameSession.Find("/Scene/BallPlace").transform.childCount - 1);

        int coins = Coins();
        GameSession.Click(GameSession.Anchor + "MainPanel/HudItem/BallPlace/BallPlace_BallTip");
        GameSession.Run(0.1f);
        Assert.Equal(coins + 5, Coins());
        Assert.Equal("Ann", LastTip());
        Assert.Equal(0, GameSession.Find("/Scene/BallPlace").transform.childCount - 1);
        Assert.Null(GameSession.Find(GameSession.Anchor + "MainPanel/HudItem/BallPlace/BallPlace_BallTip"));
        Assert.Null(BallManager.Instance.GetBallInfo("b1"));
        Assert.Equal("b1", (string)game_.Sent(21200)[0]["id"]);
        KnapsackManager.Instance.Cost(101, 5);
    }
}
