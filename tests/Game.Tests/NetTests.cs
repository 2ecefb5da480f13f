using System;
using System.Collections.Generic;
using System.Threading;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>
/// The log-in flow's requests through the project's SocketManager and executors, over TCP to the server stand-in.
/// </summary>
[Collection("Engine")]
public class NetTests : Sandbox
{
    // sc and thread of every reply the commands handle, in order
    private readonly List<int> scs_ = new List<int>();
    private readonly List<int> threads_ = new List<int>();

    public NetTests()
    {
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("RESPONSE_EVENT", OnResponse);
    }

    private void OnResponse(JsonValue json)
    {
        scs_.Add(json.Get("sc").GetInt());
        threads_.Add(Thread.CurrentThread.ManagedThreadId);
    }

    private static bool HasServer()
    {
        return SessionManager.GetInstance() != null && SessionManager.GetInstance().GetCurrentServer() != null;
    }

    [Fact]
    public void VersionCheckAndServerListGoToTheServerAndTheirRepliesReachTheSuccessHandlersOnTheMainThread()
    {
        Scenes.Load("SystemStartup");

        Assert.True(GameSession.RunUntil(HasServer));

        // 304 then 300, both answered; the 300 handler took the area list and showed its name.
        Assert.Equal(new[] { 0, 0 }, scs_);
        Assert.All(threads_, id => Assert.Equal(Thread.CurrentThread.ManagedThreadId, id));
        AreaServerInfo area = SessionManager.GetInstance().GetCurrentServer();
        Assert.Equal("127.0.0.1", area.Host);
        Assert.Equal(Server.Port, area.Port);
        Assert.Equal("127.0.0.1", SysLoginManager.GetInstance().currentServerText.text);
    }

    [Fact]
    public void WithTheServerStoppedTheVersionCheckGetsMinus2000IsRetriedThreeTimesAndIsResentFromTheDialog()
    {
        int port = Server.Port;
        Server.Stop();
        Scenes.Load("SystemStartup");

        Assert.True(GameSession.RunUntil(() => GameObject.Find("info_confirm_btn") != null));

        // The first try and three retries fail; the flow waits at the version check.
        Assert.Equal(new[] { -2000, -2000, -2000, -2000 }, scs_);
        Assert.False(HasServer());

        Server.Start(port);
        Assert.True(UICamera.Click(GameObject.Find("info_confirm_btn")));

        Assert.True(GameSession.RunUntil(HasServer));
        Assert.Equal(new[] { -2000, -2000, -2000, -2000, 0, 0 }, scs_);
    }

    [Fact]
    public void TestConnectsSceneAsksTheStandInForTheServerListAndLogsTheAnswerAfterTheFailuresDialog()
    {
        List<string> logs = new List<string>();
        Application.LogCallback log = (text, stack, type) => logs.Add(text);
        Application.logMessageReceived += log;
        try
        {
            int port = Server.Port;
            Server.Stop();
            Scenes.Load("TestConnect");
            TestConnect test = UnityEngine.Object.FindObjectOfType<TestConnect>();
            // The stand-in's address and port, which this test's own server takes the place of.
            Assert.Equal("127.0.0.1", test.host);
            Assert.Equal(GameServer.DefaultPort, test.port);
            test.port = port;

            // Stopped: the first try and three retries fail, then the dialog offers a resend.
            Assert.True(GameSession.RunUntil(() => GameObject.Find("info_confirm_btn") != null));
            Assert.Equal(new[] { -2000, -2000, -2000, -2000 }, scs_);

            Server.Start(port);
            Assert.True(UICamera.Click(GameObject.Find("info_confirm_btn")));
            Assert.True(GameSession.RunUntil(() => logs.Contains("success ")));
            Assert.Equal(0, (int)Server.Received(300)[0]["areaId"]);
        }
        finally
        {
            Application.logMessageReceived -= log;
        }
    }
}
