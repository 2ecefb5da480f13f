using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading;
using Base;
using UnityEngine;
using Xunit;

// The engine's state (scenes, frames, statics) is global: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One logged-in game shared by the job tests of the "Game" collection: the server stand-in runs
/// in-process, and the first scene is run as Player runs it, through registering a new account and
/// Start, into MainScene with the new role's profile, and through the guide that names it.
/// </summary>
public class GameSession : Sandbox
{
    public const string Anchor = "/UI Root/Camera/Anchor/";

    public GameSession()
    {
        // The load balancer's goods list, which ShopManager asks for once, on the first log-in.
        Server.SetReply(301, (System.Text.Json.Nodes.JsonObject)System.Text.Json.Nodes.JsonNode.Parse(Goods));

        Scenes.Load("SystemStartup");
        Require(RunUntil(() => Find(Anchor + "UserLoginPanel/RegisterBtn") != null), "the log-in screen");
        Click(Anchor + "UserLoginPanel/RegisterBtn");
        Type(Anchor + "TestRegisterPanel/AccountInput", "player");
        Type(Anchor + "TestRegisterPanel/PasswordInput", "secret1");
        Type(Anchor + "TestRegisterPanel/RePasswordInput", "secret1");
        Click(Anchor + "TestRegisterPanel/RegisterBtn");
        Require(RunUntil(() => Find("/UI Root/LoginPanel/InfoObj/StartGameBtn") != null), "the Start button");
        Click("/UI Root/LoginPanel/InfoObj/StartGameBtn");
        Require(RunUntil(() => Find("/UI Root/LoginPanel") == null), "MainScene");
        // The new role is led by the guide: its greeting, read, goes on to the name panel, whose confirm ends it.
        Require(RunUntil(() => Find(Guide + "GuideDialog/NPCLeft/NPCLeftDialog") != null), "the guide");
        Run(2);
        Click(Guide + "GuideDialog/NPCLeft/NPCLeftDialog");
        Require(RunUntil(() => Find(Guide + "Guide2DPoint/RoundWrapper/ConfirmBtn") != null), "the name panel");
        Type("/UI Root/Camera/TestProfileCreatePanel/BG_Name", "Captain");
        Click(Guide + "Guide2DPoint/RoundWrapper/ConfirmBtn");
        Require(RunUntil(() => Find("/UI Root/Camera/GuideController") == null), "the guide's end");
        // The view glides on after the guide: a test aims at the screen once it is still.
        Vector3 was = Vector3.one * 1e6f;
        Require(RunUntil(() => was == (was = Find("/CameraRig").transform.position)), "the view at rest");
    }

    public const string Guide = "/UI Root/Camera/GuideController/";

    /// <summary>What the game logs of the given types while act runs, a line each with its stack.</summary>
    public static string LogsDuring(Action act, params LogType[] types)
    {
        System.Text.StringBuilder logs = new System.Text.StringBuilder();
        Application.LogCallback log = (text, stack, type) => { if (Array.IndexOf(types, type) >= 0) logs.AppendLine(text + stack); };
        Application.logMessageReceived += log;
        try
        {
            act();
        }
        finally
        {
            Application.logMessageReceived -= log;
        }
        return logs.ToString();
    }

    /// <summary>One good of each type: diamonds (0), coins (1), the week card (2), the month card (3) and the fund (4).</summary>
    public const string Goods = @"{""goods"": [
        {""id"": 1, ""type"": 1, ""goodType"": 0, ""price"": 0.99, ""money"": 60, ""moneyGift"": 6, ""icon"": ""diamond_1"", ""name"": ""diamond_1"", ""iapId"": ""diamond_60"", ""adjustToken"": ""d60""},
        {""id"": 2, ""type"": 1, ""goodType"": 1, ""price"": 0.99, ""money"": 1000, ""moneyGift"": 0, ""icon"": ""coin_1"", ""name"": ""coin_1"", ""iapId"": ""coin_1000"", ""adjustToken"": ""c1000""},
        {""id"": 3, ""type"": 1, ""goodType"": 2, ""price"": 4.99, ""money"": 100, ""moneyGift"": 20, ""icon"": ""week_card"", ""name"": ""week_card"", ""iapId"": ""week_card"", ""adjustToken"": ""wc""},
        {""id"": 4, ""type"": 1, ""goodType"": 3, ""price"": 9.99, ""money"": 300, ""moneyGift"": 30, ""icon"": ""month_card"", ""name"": ""month_card"", ""iapId"": ""month_card"", ""adjustToken"": ""mc""},
        {""id"": 5, ""type"": 1, ""goodType"": 4, ""price"": 4.99, ""money"": 0, ""moneyGift"": 0, ""icon"": ""fund"", ""name"": ""fund"", ""iapId"": ""fund"", ""adjustToken"": ""fd""}]}";

    private static void Require(bool reached, string what)
    {
        if (!reached)
        {
            throw new InvalidOperationException("the start did not reach " + what);
        }
    }

    /// <summary>Runs frames of 0.05 s, letting the server's replies arrive, until done says so.</summary>
    public static bool RunUntil(Func<bool> done, int frames = 600)
    {
        for (int i = 0; i < frames; i++)
        {
            if (done())
            {
                return true;
            }
            Frames.Step(0.05f);
            Thread.Sleep(5);
        }
        return done();
    }

    /// <summary>Runs frames of 0.05 s for the given game time.</summary>
    public static void Run(float seconds)
    {
        RunUntil(() => false, (int)Math.Ceiling(seconds / 0.05f));
    }

    public static GameObject Find(string path)
    {
        return GameObject.Find(path);
    }

    /// <summary>As Player's click command: the active object at path is clicked through UICamera.</summary>
    public static void Click(string path)
    {
        GameObject go = GameObject.Find(path);
        Assert.True(go != null, "no active object at " + path);
        Assert.True(UICamera.Click(go), "the click did not reach " + path);
        Frames.Step(0.05f);
    }

    /// <summary>As Player's type command: the input is selected, cleared and given the text, then Enter.</summary>
    public static void Type(string path, string text)
    {
        GameObject go = GameObject.Find(path);
        Assert.True(go != null, "no active object at " + path);
        UICamera.Click(go);
        UICamera.Type(new string('\b', go.GetComponent<UIInput>().value.Length) + text + "\n");
        Frames.Step(0.05f);
    }

    /// <summary>Whether an active object stands at path.</summary>
    public static bool Shown(string path)
    {
        return Find(path) != null;
    }

    /// <summary>Runs frames until an active object stands at path.</summary>
    public static void WaitFor(string path)
    {
        Assert.True(RunUntil(() => Shown(path)), "not shown: " + path);
    }

    /// <summary>Runs frames until no active object stands at path.</summary>
    public static void WaitGone(string path)
    {
        Assert.True(RunUntil(() => !Shown(path)), "still shown: " + path);
    }

    /// <summary>The pointer pressed on the world point, held, and let go.</summary>
    public static void Tap(Vector3 world, float hold = 0.05f)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(world);
        UICamera.PointAt(null);
        Input.PressMouse(0);
        Run(hold);
        Input.ReleaseMouse(0);
        Run(0.1f);
    }

    /// <summary>The pointer pressed on the building's collider and let go.</summary>
    public static void Tap(Building b)
    {
        Tap(b.gameObject);
    }

    /// <summary>The pointer pressed on the island's (first) building of the type and let go.</summary>
    public static void Tap(BuildingType type)
    {
        Tap(BuildingManager.Instance.GetBuildingsByType((int)type)[0]);
    }

    /// <summary>The pointer pressed on the middle of the object's collider and let go.</summary>
    public static void Tap(GameObject go)
    {
        Tap(go.GetComponent<Collider>().bounds.center);
    }

    /// <summary>As Player aims at an object: a UI object where the UI camera shows it, a world object at the middle of its collider.</summary>
    public static Vector3 OnScreen(GameObject go)
    {
        Collider c = go.GetComponent<Collider>();
        Camera cam = go.GetComponentInParent<UIRoot>() != null ? UICamera.mainCamera : Camera.main;
        return cam.WorldToScreenPoint(c != null ? c.bounds.center : go.transform.position);
    }

    /// <summary>
    /// As Player's drag: the pointer pressed at the screen point from (over the UI object fromUI), held, moved
    /// over frames (4 pixels at most a frame) to the screen point to and let go there (over the UI object toUI).
    /// </summary>
    public static void Drag(Vector3 from, Vector3 to, float hold = 0.05f, GameObject fromUI = null, GameObject toUI = null)
    {
        Input.mousePosition = from;
        UICamera.PointAt(fromUI);
        Input.PressMouse(0);
        Run(hold);
        int steps = Math.Max(10, (int)(Vector2.Distance(from, to) / 4));
        for (int i = 1; i <= steps; i++)
        {
            Input.mousePosition = Vector3.Lerp(from, to, (float)i / steps);
            Frames.Step(0.05f);
        }
        UICamera.PointAt(toUI);
        Input.ReleaseMouse(0);
        Run(0.1f);
    }

    /// <summary>The object from dragged to the object to (each where Player aims at it).</summary>
    public static void Drag(GameObject from, GameObject to)
    {
        Drag(OnScreen(from), OnScreen(to), 0.05f, from, to);
    }

    /// <summary>A tool's icon dragged down over the world object, to 4 pixels past its middle.</summary>
    public static void DragOver(GameObject icon, GameObject target)
    {
        Drag(OnScreen(icon), OnScreen(target) + new Vector3(0, -4, 0), 0.05f, icon);
    }

    /// <summary>As Player's pinch: two fingers about the middle of the screen moved the pixels apart over frames, then lifted.</summary>
    public static void Pinch(float pixels)
    {
        Vector2 middle = new Vector2(Screen.width / 2f, Screen.height / 2f);
        for (int i = 0; i <= 5; i++)
        {
            Vector2 half = new Vector2(0, (200 + Math.Max(0, -pixels) + pixels * i / 5f) / 2);
            Input.SetTouches(middle - half, middle + half);
            Frames.Step(0.05f);
        }
        Input.SetTouches();
        Frames.Step(0.05f);
    }

    /// <summary>Server messages (one or more, comma-separated), sent by the server with its next reply: a heartbeat's.</summary>
    public void Push(string msg)
    {
        foreach (JsonNode one in JsonNode.Parse("[" + msg + "]").AsArray())
        {
            Server.Push(one.DeepClone().AsObject());
        }
        bool replied = false;
        SocketNetCommand beat = new SocketNetCommand(NetProtocol.ON_HEARTBEAT, json => replied = true);
        beat.SetIsBlock(false);
        SocketManager.GetInstance().Send(beat);
        Assert.True(RunUntil(() => replied), "no reply brought the message");
    }

    /// <summary>The text of the newest weak tip.</summary>
    public static string LastTip()
    {
        string text = null;
        foreach (Transform t in Find("/UI Root/Camera").transform)
        {
            if (t.name == "WeakTipPanel")
            {
                text = t.Find("weaktip_text_label").GetComponent<UILabel>().text;
            }
        }
        return text;
    }

    /// <summary>The commands of the code that reached the server, once the batch of queued commands is sent.</summary>
    public List<JsonObject> Sent(short code)
    {
        Run(9);
        return Server.Received(code);
    }

    /// <summary>The text of the label at path.</summary>
    public static string Text(string path)
    {
        GameObject go = GameObject.Find(path);
        Assert.True(go != null, "no active object at " + path);
        return go.GetComponent<UILabel>().text;
    }
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameSession>
{
}
