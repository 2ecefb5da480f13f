using System;
using System.Text.Json.Nodes;
using Base;
using UnityEngine;
using Xunit;

/// <summary>
/// The start as Player runs it: the first scene, the log-in states against the server stand-in, a
/// new account registered on the log-in screen, the role logged into MainScene, and the guide that
/// leads a new role to its name.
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

    /// <summary>A new account registered on the log-in screen, its role started into MainScene.</summary>
    private static void LogInNewAccount(string account)
    {
        Scenes.Load("SystemStartup");
        GameSession.WaitFor(Anchor + "UserLoginPanel/RegisterBtn");
        GameSession.Click(Anchor + "UserLoginPanel/RegisterBtn");
        Register(account, "secret1");
        GameSession.WaitFor("/UI Root/LoginPanel/InfoObj/StartGameBtn");
        GameSession.Click("/UI Root/LoginPanel/InfoObj/StartGameBtn");
        Assert.True(GameSession.RunUntil(() => !GameSession.Shown("/UI Root/LoginPanel") && CloudAnimationController.Instance == null), "not in MainScene");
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

        // Start: config sync, the role created on the area server, then MainScene with its profile (all it reads, no warning).
        Assert.Empty(GameSession.LogsDuring(() =>
        {
            UICamera.Click(GameObject.Find("/UI Root/LoginPanel/InfoObj/StartGameBtn"));
            // The log-in panel goes once MainScene's SceneController has placed the island.
            Assert.True(GameSession.RunUntil(() => GameObject.Find("/UI Root/LoginPanel") == null));
        }, LogType.Warning));
        Assert.NotNull(SceneController.Instance);
        Assert.Null(SysLoginManager.GetInstance());
        Assert.True(HTSceneManager.GetInstance().IsScene(HTSceneManager.GetInstance().sceneMain));
        Assert.NotNull(BuildingManager.Instance.GetBuildingConfigByID(8000));
        Assert.False(string.IsNullOrEmpty(PlayerInfo.GetInstance().GetGpId()));
        Assert.Equal("Player" + PlayerInfo.GetInstance().GetGpId(), PlayerInfo.GetInstance().GetName());
    }

    [Fact]
    public void ANewerVersionOnTheServerOffersTheUpdateAndCancelGoesOnToTheLogIn()
    {
        Server.SetReply(304, new System.Text.Json.Nodes.JsonObject { ["versionCode"] = PlatformMetaData.Instance.versionCode + 1, ["force"] = 0 });
        Scenes.Load("SystemStartup");
        Assert.True(GameSession.RunUntil(() => GameObject.Find("/UI Root/Camera/InfoDlg") != null), "no update prompt");
        Assert.Equal("A new version is available.", GameObject.Find("/UI Root/Camera/InfoDlg/info_content_label").GetComponent<UILabel>().text);
        Assert.Null(GameObject.Find(Anchor + "UserLoginPanel"));

        UICamera.Click(GameObject.Find("/UI Root/Camera/InfoDlg/DlgGrid/close_btn"));
        Assert.True(GameSession.RunUntil(() => GameObject.Find(Anchor + "UserLoginPanel/RegisterBtn") != null), "the log-in did not follow");
    }

    [Fact]
    public void ANewRoleIsLedByTheGuideToNameItselfAndOnceTheGuideHasEndedIsNotLedAgain()
    {
        const string Start = "/UI Root/LoginPanel/InfoObj/StartGameBtn";
        const string Greeting = GameSession.Guide + "GuideDialog/NPCLeft/NPCLeftDialog";
        const string Confirm = GameSession.Guide + "Guide2DPoint/RoundWrapper/ConfirmBtn";
        const string Name = "/UI Root/Camera/TestProfileCreatePanel/BG_Name";
        const string Again = "/UI Root/Camera/TestProfileCreatePanel/ConfirmBtn";
        const string Tip = "/UI Root/Camera/WeakTipPanel/weaktip_text_label";
        const string Front = Anchor + "MainPanel/FrontPanel/";
        Scenes.Load("SystemStartup");
        GameSession.WaitFor(Anchor + "UserLoginPanel/RegisterBtn");
        GameSession.Click(Anchor + "UserLoginPanel/RegisterBtn");
        Register("alice", "secret1");
        GameSession.WaitFor(Start);
        GameSession.Click(Start);

        // On the island a guide hand greets the captain over the hidden HUD; the first click shows
        // the whole line, the next goes on to the name panel, under the shade, its confirm lifted
        // above it with the step's text.
        GameSession.WaitFor(Greeting);
        Assert.True(GameSession.Find(Front).GetComponent<UIPanel>().alpha < 0.1f);
        GameSession.Click(Greeting);
        Assert.Equal("Welcome to your island, captain!", GameSession.Text(Greeting + "/NPCLeftDialogContent"));
        Assert.False(GameSession.Shown(Name));
        GameSession.Click(Greeting);
        GameSession.WaitFor(Confirm);
        Assert.True(GameSession.Shown(GameSession.Guide + "BG"));
        Assert.Equal("Name your captain, then confirm.", GameSession.Text(GameSession.Guide + "Guide2DPoint/Content/ContentDown"));
        Assert.False(GameSession.Find(Front + "TL_Env").GetComponent<BoxCollider>().enabled);
        // The step's camera glides to the task's building, to the middle of the screen; a pinch leaves the zoom.
        Transform factory = BuildingManager.Instance.GetBuildingsByConfigId(1000)[0].transform;
        Assert.True(GameSession.RunUntil(() => Vector2.Distance(Camera.main.WorldToScreenPoint(factory.position), new Vector2(Screen.width, Screen.height) / 2) < 1), "the camera did not reach the building");
        float zoom = MultiTouch.Instance.cameraMove.CurViewSize;
        GameSession.Pinch(100);
        Assert.Equal(zoom, MultiTouch.Instance.cameraMove.CurViewSize);

        // A bad name is refused here, and the confirm, clicked, is back on the panel; a name the
        // server refused is not sent again.
        GameSession.Type(Name, "Anna B");
        GameSession.Click(Confirm);
        Assert.Equal("Letters and digits only.", GameSession.Text(Tip));
        Assert.Empty(Server.Received(20012));
        Server.SetReply(20012, new JsonObject { ["sc"] = 1020 });
        GameSession.Type(Name, "Anna");
        GameSession.Click(Again);
        Assert.True(GameSession.RunUntil(() => GameSession.Shown(Tip) && GameSession.Text(Tip) == "That name is taken."), "no refusal");
        GameSession.Click(Again);
        GameSession.Run(0.5f);
        Assert.Single(Server.Received(20012));
        Assert.Empty(Server.Received(20011));

        // A random name from the language's table is the role's, and the guide ends; the HUD is back, takes clicks and shows the name.
        Server.SetReply(20012, null);
        GameSession.Click("/UI Root/Camera/TestProfileCreatePanel/RandomBtn");
        string name = GameSession.Find(Name).GetComponent<UIInput>().value;
        Assert.NotEmpty(name);
        GameSession.Click(Again);
        GameSession.WaitGone("/UI Root/Camera/GuideController");
        Assert.Equal(name, (string)Server.Received(20012)[^1]["name"]);
        Assert.Equal(1, (int)Server.Received(20012)[^1]["isGuide"]);
        Assert.Equal(1, (int)Server.Received(20011)[0]["guideId"]);
        Assert.Equal(1, (int)Server.Received(20011)[0]["guideIsEnd"]);
        Assert.False(GameSession.Shown(Name));
        Assert.Equal(1f, GameSession.Find(Front).GetComponent<UIPanel>().alpha);
        GameSession.Click(Front + "TL_Icon_Panel/IconPrefab");
        GameSession.WaitFor(Anchor + "PlayerInfoPanel/Info/Name_Label");
        Assert.Equal(name, GameSession.Text(Anchor + "PlayerInfoPanel/Info/Name_Label"));
        // An icon is chosen there.
        GameSession.Click(Anchor + "PlayerInfoPanel/Info/IconSetting");
        GameSession.WaitFor(Anchor + "BtnGridPanel/Point/BtnGrid/00");
        GameSession.Click(Anchor + "BtnGridPanel/Point/BtnGrid/00");
        GameSession.WaitFor(Anchor + "SystemIconPanel/ResGrid/01/Icon");
        GameSession.Click(Anchor + "SystemIconPanel/ResGrid/01/Icon");
        GameSession.WaitGone(Anchor + "SystemIconPanel");

        // The program started again on the same folder and server: the role logs in with its name and icon, and no guide.
        Quit();
        Scenes.Load("SystemStartup");
        GameSession.WaitFor(Start);
        GameSession.Click(Start);
        Assert.True(GameSession.RunUntil(() => !GameSession.Shown("/UI Root/LoginPanel") && CloudAnimationController.Instance == null), "not in MainScene");
        GameSession.Run(1);
        Assert.False(GameSession.Shown("/UI Root/Camera/GuideController"));
        Assert.Equal(name, PlayerInfo.GetInstance().GetName());
        Assert.Equal("1", PlayerInfo.GetInstance().GetIcon());
        Assert.True(GameSession.Find(Front + "TL_Env").GetComponent<BoxCollider>().enabled);
    }

    [Fact]
    public void AReturningRoleWithNothingForTheTraderAndAShipThatNeverSailedLogsInAndSailsToThePacific()
    {
        // Its guide done, its trader gone long ago (nextTime 0) and no crops to sell, its ship on no ocean yet.
        Server.SetReply(20003, (JsonObject)JsonNode.Parse(@"{""gameProfile"":{""guideInfo"":[{""guideId"":1,""guideStep"":1,""guideIsEnd"":1}],
            ""bag"":[{""type"":101,""num"":500}],""recoverInfo"":{""status"":0,""nextTime"":0},""shipInfo"":{""shipId"":1,""shipPosX"":0,""shipPosY"":0,""shipMapType"":0}}}"));
        LogInNewAccount("bob");
        // The trader asks again a minute later, not at once over and over.
        Assert.Empty(Server.Received(22101));
        Assert.InRange(RecoverManager.Instance.NextTime - GameManager.GetInstance().GetCurrentTime(), 55, 60);

        // The ship is placed in the Pacific once, and the sea opens.
        GameSession.Click(Anchor + "MainPanel/FrontPanel/LGrid/203");
        GameSession.WaitFor(Anchor + "WorldMapSelectPanel/CloseBtn");
        GameSession.Click(Anchor + "WorldMapSelectPanel/ClipPanel/PacificBtn");
        Assert.True(GameSession.RunUntil(() => OceanController.Instance != null && CloudAnimationController.Instance == null), "not at sea");
        Assert.Equal(1, (int)Assert.Single(Server.Received(21601))["shipMapType"]);
    }

    [Fact]
    public void ARoleOnItsThirdDayClaimsTheWeeksLastRewardAndIsOfferedTheNextWeekAndTheDaysChangeGivesTheOnlineGiftItsWholeWait()
    {
        const string Rows = Anchor + "ActivePanel/Info/Info_Panel_1/Info_Panel_1_SV/Info_Panel_1_Grid";
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        Server.SetReply(20003, (JsonObject)JsonNode.Parse(@"{""gameProfile"":{""guideInfo"":[{""guideId"":1,""guideStep"":1,""guideIsEnd"":1}],
            ""activeInfo"":{""loginInfo"":[{""activeId"":1,""weekLoginDay"":3,""data"":[1,2],""groupId"":1}]},""nextResetTime"":" + (now + 200) + "}}"));
        LogInNewAccount("cai");

        GameSession.Click(Anchor + "MainPanel/FrontPanel/TLGrid/1");
        GameSession.WaitFor(Rows);
        foreach (Transform row in GameSession.Find(Rows).transform)
        {
            if (row.gameObject.FindChildDeep("LoginGetBtn").activeSelf)
            {
                Assert.True(UICamera.Click(row.gameObject.FindChildDeep("LoginGetBtn")));
                break;
            }
        }
        GameSession.Run(0.1f);
        Assert.Equal(3, GameSession.Find(Rows).transform.childCount);
        foreach (Transform row in GameSession.Find(Rows).transform)
        {
            Assert.True(row.gameObject.FindChildDeep("LoginGetBtn").activeSelf);
        }
        GameSession.Click(Anchor + "ActivePanel/CloseBtn");

        // Ten seconds online, a hundred seconds on the clock; then the day changes.
        Func<long, Func<bool>, bool> ahead = (seconds, done) => GameSession.RunUntil(() =>
        {
            GameManager.GetInstance().SetCurrentTime(DateTimeOffset.UtcNow.ToUnixTimeSeconds() + seconds);
            return done();
        });
        Assert.True(ahead(100, () => SessionManager.GetInstance().GetOnlineTime() >= 100), "the online time is not kept");
        Assert.True(ahead(200, () => OnlineGiftManager.Instance.GetOnlineGiftData().GetRewardTime() - GameManager.GetInstance().GetCurrentTime() > 290), "the gift does not wait its five minutes");
    }
}
