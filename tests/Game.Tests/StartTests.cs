using System;
using Base;
using UnityEngine;
using Xunit;

/// <summary>
/// The start as Player runs it: the first scene, the log-in states against the server stand-in, a
/// new account registered on the log-in screen, and the role logged into MainScene.
/// </summary>
[Collection("Engine")]
public class StartTests : Sandbox
{
    private const string Anchor = GameSession.Anchor;

    private static void Register(string account, string password)
    {
        GameSession.Type(Anchor + "TestRegisterPanel/AccountInput", account);
        GameSession.Type(Anchor + "TestRegisterPanel/PasswordInput", password);
        GameSession.Type(Anchor + "TestRegisterPanel/RePasswordInput", password);
        UICamera.Click(GameObject.Find(Anchor + "TestRegisterPanel/RegisterBtn"));
    }

    [Fact]
    public void ANewAccountRegisteredOnTheLogInScreenLogsItsNewRoleIntoMainScene()
    {
        Scenes.Load("SystemStartup");
        Assert.True(GameSession.RunUntil(() => GameObject.Find(Anchor + "UserLoginPanel/RegisterBtn") != null));
        UICamera.Click(GameObject.Find(Anchor + "UserLoginPanel/RegisterBtn"));
        Frames.Step(0.05f);

        // A password under 6 characters is refused on the screen, before anything is sent.
        Register("alice", "abc");
        Frames.Step(0.05f);
        Assert.Equal("The password needs at least 6 characters.",
            GameObject.Find("/UI Root/Camera/WeakTipPanel/weaktip_text_label").GetComponent<UILabel>().text);
        Assert.False(SessionManager.GetInstance().HasLoginId());

        // The server refuses a space in the account (1061) and the tip says so.
        Register("al ice", "secret1");
        Assert.True(GameSession.RunUntil(() => GameSession.LastTip() == "The account name cannot contain spaces."));
        Assert.False(SessionManager.GetInstance().HasLoginId());

        Register("alice", "secret1");
        Assert.True(GameSession.RunUntil(() => GameObject.Find("/UI Root/LoginPanel/InfoObj/StartGameBtn") != null));
        Assert.Equal("alice", GameObject.Find("/UI Root/LoginPanel/InfoObj/AccountLabel").GetComponent<UILabel>().text);
        string uid = SessionManager.GetInstance().GetLoginId();
        Assert.False(string.IsNullOrEmpty(uid));

        // Start: config sync, the role created on the area server, then MainScene with its profile.
        UICamera.Click(GameObject.Find("/UI Root/LoginPanel/InfoObj/StartGameBtn"));
        // The log-in panel goes once MainScene's SceneController has placed the island.
        Assert.True(GameSession.RunUntil(() => GameObject.Find("/UI Root/LoginPanel") == null));
        Assert.NotNull(SceneController.Instance);
        Assert.Null(SysLoginManager.GetInstance());
        Assert.True(HTSceneManager.GetInstance().IsScene(HTSceneManager.GetInstance().sceneMain));
        Assert.NotNull(BuildingManager.Instance.GetBuildingConfigByID(8000));
        Assert.False(string.IsNullOrEmpty(PlayerInfo.GetInstance().GetGpId()));
        Assert.Equal("Player" + PlayerInfo.GetInstance().GetGpId(), PlayerInfo.GetInstance().GetName());
    }
}
