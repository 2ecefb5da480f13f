using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Base;
using UnityEngine;
using Xunit;

/// <summary>
/// The island's jobs: building, moving, turning and storing buildings, speed-ups, production,
/// trees, the warehouse, buying what is missing, land, obstacles, animals and balloons, driven in
/// the logged-in game as the player drives them (the HUD's buttons, taps and drags on the island).
/// </summary>
[Collection("Game")]
public class BuildingTests
{
    private const string Main = GameSession.Anchor + "MainPanel/";
    private const string Check = Main + "CheckTools/CheckGrid/";
    private const string Create = GameSession.Anchor + "CreateBuildingPanel/";
    private const string Production = GameSession.Anchor + "ProductionPanel/";
    private readonly GameSession game_;

    public BuildingTests(GameSession game)
    {
        game_ = game;
        Assert.True(GameSession.RunUntil(() => CloudAnimationController.Instance == null), "the clouds did not open");
    }

    /// <summary>The pointer pressed on the world point, held for the seconds, then let go.</summary>
    private static void Tap(Vector3 world, float hold = 0.05f)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(world);
        Input.PressMouse(0);
        GameSession.Run(hold);
        Input.ReleaseMouse(0);
        GameSession.Run(0.1f);
    }

    /// <summary>The island's ground under a cell (the pointer aims at the ground there).</summary>
    private static Vector3 Ground(int x, int z)
    {
        return new Vector3(x * 0.75f + 0.3f, -1f, z * 0.75f + 0.3f);
    }

    /// <summary>The pointer pressed on the building (held for a long press first when asked), dragged to the cell and let go.</summary>
    private static void Drag(Building b, int x, int z, bool longPress = false)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(b.transform.position);
        Input.PressMouse(0);
        GameSession.Run(longPress ? 1.6f : 0.05f);
        Vector3 from = Input.mousePosition, to = Camera.main.WorldToScreenPoint(Ground(x, z));
        for (int i = 1; i <= 5; i++)
        {
            Input.mousePosition = Vector3.Lerp(from, to, i / 5f);
            Frames.Step(0.05f);
        }
        Input.ReleaseMouse(0);
        GameSession.Run(0.1f);
    }

    /// <summary>The HUD's build button, the tab and the card: the new building waits in the middle of the view to be placed.</summary>
    private static Building Card(int tab, int configId)
    {
        GameSession.Click(Main + "FrontPanel/BRGrid/101");
        GameSession.Click(Create + "Info_Btn" + tab);
        GameSession.Click(Create + "Info_CardScrollView/Info_CardScrollView_Grid/" + configId);
        GameSession.Run(0.2f);
        return BaseBehavior.GetControllerObj<Building>(MultiTouch.Instance.Reg);
    }

    private static void CloseCreatePanel()
    {
        GameSession.Click(GameSession.Anchor + "MaskPanel/Mask");
        Assert.True(GameSession.RunUntil(() => CreateBuildingPanelController.Instance == null));
    }

    /// <summary>Time on the island passes (the clock the server's replies keep in step).</summary>
    private static void Later(int seconds)
    {
        GameManager.GetInstance().SetCurrentTime(GameManager.GetInstance().GetCurrentTime() + seconds);
    }

    private static void ClockNow()
    {
        GameManager.GetInstance().SetCurrentTime(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
    }

    /// <summary>The commands of the code that reached the server, once the batch of queued commands is sent.</summary>
    private List<JsonObject> Sent(short code)
    {
        GameSession.Run(9);
        return game_.Server.Received(code);
    }

    private static int Num(int type)
    {
        return KnapsackManager.Instance.GetItemNum(type);
    }

    [Fact]
    public void BuildingIsPaidPlacedBuiltMovedAndTurned()
    {
        int coins = Num(101);
        Building b = Card(1, 1000);
        Drag(b, 2, 3);
        GameSession.Click(Check + "CheckToolsCheck");
        GameSession.Run(0.2f);
        Assert.NotEqual(0, b.ID);
        Assert.Equal(coins - 100, Num(101));
        Assert.Equal(new Vector3(2, 0, 3), b.data.Position);
        Assert.False(b.data.CreateFlag);
        Assert.False(b.Model.activeSelf);
        CloseCreatePanel();

        // An hour later a tap finishes it.
        Later(61);
        Tap(b.transform.position);
        ClockNow();
        Assert.True(GameSession.RunUntil(() => b.Model.activeSelf));
        Assert.True(b.data.CreateFlag);

        // A long press lifts it to be moved; the drag and a turn are sent when it is put down.
        Drag(b, 6, 3, true);
        Assert.True(b.editorStatus);
        GameSession.Click(Check + "CheckToolsRotate");
        GameSession.Click(Check + "CheckToolsCheck");
        GameSession.Run(0.2f);
        Assert.False(b.editorStatus);
        Assert.Equal(new Vector3(6, 0, 3), b.data.Position);
        Assert.Equal(90, b.Euler);

        List<JsonObject> sent = Sent(21001);
        Assert.Equal(new[] { 1, 4, 2, 5 }, sent.FindAll(c => (int)c["id"] == b.ID).ConvertAll(c => (int)c["operType"]).ToArray());
        KnapsackManager.Instance.Reward(101, 100);
    }
}
