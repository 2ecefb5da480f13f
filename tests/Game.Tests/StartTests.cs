using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Base;
using UnityEngine;
using Xunit;

/// <summary>
/// The start as Player runs it: the first scene, the log-in states against the server stand-in, a
/// new account registered on the log-in screen, and the role logged into MainScene.
/// </summary>
[Collection("Engine")]
public class StartTests : IDisposable
{
    private const string Anchor = "/UI Root/Camera/Anchor/";
    private readonly string dir_ = Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N"));
    private readonly GameServer server_ = new GameServer();
    private readonly int slbPort_;
    private readonly Dictionary<string, Delegate> listeners_ = new Dictionary<string, Delegate>(EventNotificationCenter.GetInstance().eventTable);

    public StartTests()
    {
        Frames.Reset();
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA", dir_);
        server_.Start(0);
        slbPort_ = PlatformMetaData.Instance.slbPort;
        PlatformMetaData.Instance.slbPort = server_.Port;
    }

    public void Dispose()
    {
        // Requests still in flight (the managers' first ones) and the managers built by the start, which
        // stay subscribed to the program's events, must not reach the next test.
        ExecutionManager.GetInstance().Clear();
        AsyncExecutionManager.GetInstance().Clear();
        Frames.Reset();
        EventNotificationCenter.GetInstance().eventTable.Clear();
        foreach (KeyValuePair<string, Delegate> pair in listeners_)
        {
            EventNotificationCenter.GetInstance().eventTable.Add(pair.Key, pair.Value);
        }
        PlatformMetaData.Instance.slbPort = slbPort_;
        server_.Stop();
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA", null);
        if (Directory.Exists(dir_))
        {
            Directory.Delete(dir_, true);
        }
    }

    // Runs frames, letting the server's replies arrive, until done says so.
    private static bool RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 600; i++)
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

    // As Player's type command: the input is selected, cleared and given the text, then Enter.
    private static void Type(string path, string text)
    {
        GameObject go = GameObject.Find(path);
        UICamera.Click(go);
        UICamera.Type(new string('\b', go.GetComponent<UIInput>().value.Length) + text + "\n");
    }

    private static void Register(string account, string password)
    {
        Type(Anchor + "TestRegisterPanel/AccountInput", account);
        Type(Anchor + "TestRegisterPanel/PasswordInput", password);
        Type(Anchor + "TestRegisterPanel/RePasswordInput", password);
        UICamera.Click(GameObject.Find(Anchor + "TestRegisterPanel/RegisterBtn"));
    }

    [Fact]
    public void ANewAccountRegisteredOnTheLogInScreenLogsItsNewRoleIntoMainScene()
    {
        Scenes.Load("SystemStartup");
        Assert.True(RunUntil(() => GameObject.Find(Anchor + "UserLoginPanel/RegisterBtn") != null));
        UICamera.Click(GameObject.Find(Anchor + "UserLoginPanel/RegisterBtn"));
        Frames.Step(0.05f);

        // A password under 6 characters is refused on the screen, before anything is sent.
        Register("alice", "abc");
        Frames.Step(0.05f);
        Assert.Equal("The password needs at least 6 characters.",
            GameObject.Find("/UI Root/Camera/WeakTipPanel/weaktip_text_label").GetComponent<UILabel>().text);
        Assert.False(SessionManager.GetInstance().HasLoginId());

        Register("alice", "secret1");
        Assert.True(RunUntil(() => GameObject.Find("/UI Root/LoginPanel/InfoObj/StartGameBtn") != null));
        Assert.Equal("alice", GameObject.Find("/UI Root/LoginPanel/InfoObj/AccountLabel").GetComponent<UILabel>().text);
        string uid = SessionManager.GetInstance().GetLoginId();
        Assert.False(string.IsNullOrEmpty(uid));

        // Start: config sync, the role created on the area server, then MainScene with its profile.
        UICamera.Click(GameObject.Find("/UI Root/LoginPanel/InfoObj/StartGameBtn"));
        // The log-in panel goes once MainScene's SceneController has placed the island.
        Assert.True(RunUntil(() => GameObject.Find("/UI Root/LoginPanel") == null));
        Assert.NotNull(SceneController.Instance);
        Assert.Null(SysLoginManager.GetInstance());
        Assert.True(HTSceneManager.GetInstance().IsScene(HTSceneManager.GetInstance().sceneMain));
        Assert.NotNull(BuildingManager.Instance.GetBuildingConfigByID(8000));
        Assert.False(string.IsNullOrEmpty(PlayerInfo.GetInstance().GetGpId()));
        Assert.Equal("Player" + PlayerInfo.GetInstance().GetGpId(), PlayerInfo.GetInstance().GetName());
    }
}
