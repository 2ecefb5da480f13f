using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>
/// The log-in flow's requests through the project's SocketManager and executors, over TCP to the server stand-in.
/// </summary>
[Collection("Engine")]
public class NetTests : IDisposable
{
    private readonly string dir_ = Path.Combine(Path.GetTempPath(), "net-tests-" + Guid.NewGuid().ToString("N"));
    private readonly GameServer server_ = new GameServer();
    private readonly int slbPort_;
    private readonly int port_;
    // sc and thread of every reply the commands handle, in order
    private readonly List<int> scs_ = new List<int>();
    private readonly List<int> threads_ = new List<int>();

    public NetTests()
    {
        Frames.Reset();
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA", dir_);
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        port_ = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        slbPort_ = PlatformMetaData.Instance.slbPort;
        PlatformMetaData.Instance.slbPort = port_;
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("RESPONSE_EVENT", OnResponse);
    }

    public void Dispose()
    {
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("RESPONSE_EVENT", OnResponse);
        Frames.Reset();
        PlatformMetaData.Instance.slbPort = slbPort_;
        server_.Stop();
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA", null);
        if (Directory.Exists(dir_))
        {
            Directory.Delete(dir_, true);
        }
    }

    private void OnResponse(JsonValue json)
    {
        scs_.Add(json.Get("sc").GetInt());
        threads_.Add(Thread.CurrentThread.ManagedThreadId);
    }

    // Runs frames (and lets the replies arrive) until done holds.
    private static bool RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 400; i++)
        {
            if (done())
            {
                return true;
            }
            Frames.Step(0.05f);
            Thread.Sleep(5);
        }
        return false;
    }

    private static bool HasServer()
    {
        return SessionManager.GetInstance() != null && SessionManager.GetInstance().GetCurrentServer() != null;
    }

    [Fact]
    public void VersionCheckAndServerListGoToTheServerAndTheirRepliesReachTheSuccessHandlersOnTheMainThread()
    {
        server_.Start(port_);
        Scenes.Load("SystemStartup");

        Assert.True(RunUntil(HasServer));

        // 304 then 300, both answered; the 300 handler took the area list and showed its name.
        Assert.Equal(new[] { 0, 0 }, scs_);
        Assert.All(threads_, id => Assert.Equal(Thread.CurrentThread.ManagedThreadId, id));
        AreaServerInfo area = SessionManager.GetInstance().GetCurrentServer();
        Assert.Equal("127.0.0.1", area.Host);
        Assert.Equal(port_, area.Port);
        Assert.Equal("127.0.0.1", SysLoginManager.GetInstance().currentServerText.text);
    }

    [Fact]
    public void WithTheServerStoppedTheVersionCheckGetsMinus2000IsRetriedThreeTimesAndIsResentFromTheDialog()
    {
        Scenes.Load("SystemStartup");

        Assert.True(RunUntil(() => GameObject.Find("info_confirm_btn") != null));

        // The first try and three retries fail; the flow waits at the version check.
        Assert.Equal(new[] { -2000, -2000, -2000, -2000 }, scs_);
        Assert.False(HasServer());

        server_.Start(port_);
        Assert.True(UICamera.Click(GameObject.Find("info_confirm_btn")));

        Assert.True(RunUntil(HasServer));
        Assert.Equal(new[] { -2000, -2000, -2000, -2000, 0, 0 }, scs_);
    }
}
