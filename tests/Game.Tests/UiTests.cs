using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Clicks delivered as Player's click command delivers them (UICamera.Click) on the screens the program opens.
/// </summary>
[Collection("Engine")]
public class UiTests : IDisposable
{
    private readonly string dir_ = Path.Combine(Path.GetTempPath(), "ui-tests-" + Guid.NewGuid().ToString("N"));
    private readonly GameServer server_ = new GameServer();
    private readonly int slbPort_;

    public UiTests()
    {
        Frames.Reset();
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA", dir_);
        server_.Start(0);
        slbPort_ = PlatformMetaData.Instance.slbPort;
        PlatformMetaData.Instance.slbPort = server_.Port;
    }

    public void Dispose()
    {
        Frames.Reset();
        PlatformMetaData.Instance.slbPort = slbPort_;
        server_.Stop();
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA", null);
        if (Directory.Exists(dir_))
        {
            Directory.Delete(dir_, true);
        }
    }

    // Runs frames (and lets the server's replies arrive) until the object at path is shown.
    private static GameObject RunUntilShown(string path)
    {
        for (int i = 0; i < 400; i++)
        {
            GameObject go = GameObject.Find(path);
            if (go != null)
            {
                return go;
            }
            Frames.Step(0.05f);
            Thread.Sleep(5);
        }
        return null;
    }

    [Fact]
    public void ClickingRegisterOnTheLogInScreenRunsItsHandlerWhichOpensTheRegisterScreen()
    {
        Scenes.Load("SystemStartup");
        GameObject register = RunUntilShown("/UI Root/Camera/Anchor/UserLoginPanel/RegisterBtn");
        Assert.NotNull(register);

        Assert.True(UICamera.Click(register));
        Frames.Step(0.05f);

        Assert.NotNull(GameObject.Find("/UI Root/Camera/Anchor/TestRegisterPanel"));
        Assert.Null(GameObject.Find("/UI Root/Camera/Anchor/UserLoginPanel"));
    }
}
