/*
 * Tests the main screen's HUD by driving the logged-in game through GameSession, with clicks,
 * drags and pinches, then checking UI text and manager state. Every test shares one game through
 * the "Game" collection, so each test puts back what it changes: the music volume, the language,
 * the environment, the coins, the camera and the zoom. Where a test needs a particular server
 * answer, it sets a reply with game_.Server.SetReply before the action that asks for it and clears
 * it with null afterwards. The constructor runs first and waits until the opening clouds have
 * gone.
 */
using System;
using Base;
using UnityEngine;
using Xunit;

/// <summary>
/// The main screen's HUD, the settings and language, the environment, notice and bag, and the
/// camera, driven in the logged-in game as the player drives them.
/// </summary>
[Collection("Game")]
public class HudTests
{
    /// <summary>
    /// Every HUD lookup is a path under GameSession.Anchor, so a renamed panel breaks these two
    /// prefixes and every test that uses them.
    /// </summary>
    private const string Main = GameSession.Anchor + "MainPanel/";
    private const string Front = Main + "FrontPanel/";
    // The grids of the HUD buttons, by a GameConfigGuideItemPath row's btnGroupId.
    private static readonly string[] Grids = { "BRGrid", "BLGrid", "LGrid", "TRGrid", "TLGrid" };

    /// <summary>
    /// Only the tests that script or count server messages use the session instance; the rest use
    /// its static helpers.
    /// </summary>
    private readonly GameSession game_;

    public HudTests(GameSession session)
    {
        game_ = session;
        // Waiting until CloudAnimationController.Instance is null means no test clicks the HUD
        // while the opening animation still covers it.
        Assert.True(GameSession.RunUntil(() => CloudAnimationController.Instance == null), "the clouds did not open");
    }

    [Fact]
    public void HudShowsTheProfileAndItsButtonsOpenTheirScreens()
    {
        Assert.Equal(KnapsackManager.Instance.GetCoin().ToString(), GameSession.Text(Front + "TR_Coin_Number"));
        Assert.Equal(KnapsackManager.Instance.GetDiamond().ToString(), GameSession.Text(Front + "TR_Diamond_Number"));
        Assert.Equal(PlayerLevelManager.Instance.GetCurrentLevel().ToString(), GameSession.Text(Front + "TL_Level_Value"));
        // "100%" is the productivity at the starting environment; the environment test shows the
        // next tier reading 120%.
        Assert.Equal("100%", GameSession.Text(Front + "TL_Env/TL_Env_label"));
        // Rows of other groups (the visit screen's go-home button) have no grid here.
        foreach (NavigationStepData row in NavigationDataManager.Instance.GetNavPathList().Values)
        {
            // btnGroupId indexes Grids, so for example a group of 2 is looked up at Front +
            // "LGrid/" + id, and groups of 5 or more are skipped.
            if (row.btnGroupId < Grids.Length)
            {
                Assert.NotNull(GameSession.Find(Front + Grids[row.btnGroupId] + "/" + row.id));
            }
        }

        GameSession.Click(Front + "TR_Diamond_Add");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(GameSession.Anchor + "ShopPanel/CloseBtn") != null), "no shop");
        // The window over the HUD turns the HUD's buttons off until it closes.
        Assert.False(GameSession.Find(Front + "TR_Coin_Add").GetComponent<BoxCollider>().enabled);
        GameSession.Click(GameSession.Anchor + "ShopPanel/CloseBtn");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(GameSession.Anchor + "ShopPanel") == null));
        // Once the shop is gone, the same collider is enabled again, which shows the window
        // restores the HUD buttons when it closes.
        Assert.True(GameSession.Find(Front + "TR_Coin_Add").GetComponent<BoxCollider>().enabled);

        // The fertilizer's "+" opens the window that tells what it is, which its button closes.
        GameSession.Click(Front + "TR_Fertilizer_Add");
        GameSession.WaitFor(GameSession.Anchor + "FertilizerInfoPanel/C_Btn");
        Assert.Equal("Fertilizer", GameSession.Text(GameSession.Anchor + "FertilizerInfoPanel/C_Title"));
        GameSession.Click(GameSession.Anchor + "FertilizerInfoPanel/C_Btn");
        GameSession.WaitGone(GameSession.Anchor + "FertilizerInfoPanel");
    }

    [Fact]
    public void SettingsSetTheVolumesAndAnotherLanguageLogsOutToOneLogInScreenInThatLanguage()
    {
        const string Info = GameSession.Anchor + "PlayerInfoPanel/";
        GameSession.Click(Front + "TL_Icon_Panel/IconPrefab");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(Info + "Info/SystemSettingBtn") != null), "no profile");

        GameSession.Click(Info + "Info/SystemSettingBtn");
        // Running a tenth of a second lets the settings page build before its labels are read.
        GameSession.Run(0.1f);
        Assert.StartsWith("Island time: ", GameSession.Text(Info + "Setting/curTime"));
        // The server's weekday (Sunday = 1) named from Monday = week_day_1.
        Assert.EndsWith(" " + DateTime.UtcNow.DayOfWeek, GameSession.Text(Info + "Setting/curTime"));
        // The music slider (300 wide) pressed in its middle and dragged a quarter of its length left.
        float music = AudioSourceManager.Instance.MusicVolume;
        GameObject slider = GameSession.Find(Info + "Setting/BGM_Slider");
        Vector3 middle = GameSession.OnScreen(slider);
        // The press lands in the slider's middle, which is volume 0.5. A move of 75 px is a
        // quarter of its 300 px, so the volume becomes 0.5 − 0.25 = 0.25, checked to 3 decimal
        // places.
        GameSession.Drag(middle, middle + new Vector3(-75, 0, 0), 0.05f, slider);
        Assert.Equal(0.25f, AudioSourceManager.Instance.MusicVolume, 3);
        // Puts the volume back by dragging from the middle by (music − 0.5) × 300 px. For example,
        // an old volume of 0.8 gives +90 px, which sets 0.8 again.
        GameSession.Drag(middle, middle + new Vector3((music - 0.5f) * 300, 0, 0), 0.05f, slider);
        // Close goes back from the settings to the profile.
        GameSession.Click(Info + "CloseBtn");
        Assert.NotNull(GameSession.Find(Info + "Info/LanguageBtn"));
        Assert.Null(GameSession.Find(Info + "Setting"));

        GameSession.Click(Info + "Info/LanguageBtn");
        GameSession.Run(0.1f);
        // Row 00 is English and carries the select mark, and row 01 does not; clicking row 01
        // changes the language to "Fr" and logs the player out.
        Assert.Equal("English", GameSession.Text(Info + "Language/ResGrid/00/languagename_label"));
        Assert.NotNull(GameSession.Find(Info + "Language/ResGrid/00/select"));
        Assert.Null(GameSession.Find(Info + "Language/ResGrid/01/select"));
        GameSession.Click(Info + "Language/ResGrid/01/item");
        Assert.True(GameSession.RunUntil(() => GameSession.Find("/UI Root/LoginPanel/InfoObj/StartGameBtn") != null), "no log-in screen");
        // Only one UIRoot may exist after the logout, so the log-in screen must not be built a
        // second time alongside the old UI.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<UIRoot>());
        Assert.Null(GameSession.Find(Main));
        Assert.Equal("Fr", SessionManager.GetInstance().GetLang());
        Assert.Equal("Jouer", GameSession.Text("/UI Root/LoginPanel/InfoObj/StartGameBtn/Label"));

        // Back in English, into the island again.
        SessionManager.GetInstance().SetLang("En");
        // SetLang alone does not change the texts already loaded, so the language is fetched and
        // initialised again before starting; the game then comes back in English for the tests
        // that follow.
        LanguageManager.GetInstance().FetchLanguage();
        LanguageManager.GetInstance().Init();
        GameSession.Click("/UI Root/LoginPanel/InfoObj/StartGameBtn");
        // Both conditions are needed: the log-in panel leaving only starts the scene change, and
        // the HUD is usable once the clouds are gone as well.
        Assert.True(GameSession.RunUntil(() => GameSession.Find("/UI Root/LoginPanel") == null && CloudAnimationController.Instance == null), "not back in MainScene");
        Assert.NotNull(GameSession.Find(Front + "TR_Coin_Number"));
        // The second start's config sync clears the first run's commands, its own with its mask.
        Assert.True(GameSession.RunUntil(() => LoadingMaskLayerController.Instance == null), "the loading mask stayed");
    }

    [Fact]
    public void EnvironmentShowsTheScoresAndTheNextTierWhichTheHudReachesWhenTheEnvironmentGetsThere()
    {
        const string Env = GameSession.Anchor + "EnvPanel/";
        GameSession.Click(Front + "TL_Env");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(Env + "CloseBtn") != null), "no environment panel");
        // env is kept so the steps below can return the environment to exactly this value.
        int env = EnvManager.Instance.EnvResult;
        Assert.Equal(env.ToString(), GameSession.Text(Env + "L_Env_Num"));
        Assert.Equal(EnvManager.Instance.Develop.ToString(), GameSession.Text(Env + "R_Dev_Num"));
        Assert.EndsWith("100%[-]", GameSession.Text(Env + "Productivity"));
        Assert.EndsWith("120%[-]", GameSession.Text(Env + "NextProductivity"));
        string upgrade = GameSession.Find(Env + "Env_Upgrade_MixLabel").GetComponent<UIMixLabel>().Text;
        // Reads the next tier from the digits just before the "[-]" that ends the upgrade text;
        // for example, a text ending "50[-]" gives 50.
        int next = int.Parse(System.Text.RegularExpressions.Regex.Match(upgrade, @"(\d+)\[-\]$").Groups[1].Value);
        GameSession.Click(Env + "CloseBtn");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(GameSession.Anchor + "EnvPanel") == null));

        // One short of the next tier the panel named, the HUD still shows 100%; at it, 120%.
        EnvManager.Instance.AddEnvironment(next - 1 - env);
        // With env = 30 and next = 50, the first call adds 19 to reach 49, still 100%. Adding 1
        // reaches 50, which reads 120%. Adding env − next = −20 returns to 30 and 100%.
        Assert.Equal(100, HudPercent());
        EnvManager.Instance.AddEnvironment(1);
        Assert.Equal(120, HudPercent());
        EnvManager.Instance.AddEnvironment(env - next);
        Assert.Equal(100, HudPercent());
    }

    [Fact]
    public void ANoticeOfTheServerListOpensOnEnteringTheIslandAndIsMarkedShown()
    {
        const string Login = "/UI Root/LoginPanel/InfoObj/";
        const string Notice = GameSession.Anchor + "NoticePanel/";
        // Message 300's reply is replaced with a single notice whose flag, 7, is what the session
        // records as the notice already shown.
        game_.Server.SetReply(300, new System.Text.Json.Nodes.JsonObject
        {
            ["notices"] = System.Text.Json.Nodes.JsonNode.Parse("[{\"type\":99,\"flag\":7,\"content\":\"The harbour opens at noon.\"}]")
        });
        // Logging out brings back the log-in screen, whose server list is what asks for message
        // 300.
        HTSceneManager.GetInstance().Logout();
        Assert.True(GameSession.RunUntil(() => GameSession.Find(Login + "StartGameBtn") != null), "no log-in screen");
        // The server list brings the notice; the player keeps the server and starts.
        GameSession.Click(Login + "ServerSelectBtn");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(GameSession.Anchor + "ServerSelectPanel/ServerGrid/00") != null), "no server list");
        GameSession.Click(GameSession.Anchor + "ServerSelectPanel/ServerGrid/00");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(GameSession.Anchor + "ServerSelectPanel") == null));
        GameSession.Click(Login + "StartGameBtn");

        Assert.True(GameSession.RunUntil(() => NoticeController.Instance != null), "no notice");
        Assert.Equal("Notice", GameSession.Text(Notice + "Title"));
        Assert.Equal("The harbour opens at noon.", GameSession.Text(Notice + "Desc"));
        Assert.Equal(7, SessionManager.GetInstance().GetHasShowNoticeId());
        GameSession.Click(Notice + "CloseBtn");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(GameSession.Anchor + "NoticePanel") == null));
        // The HUD's collider is enabled again only after the notice has closed.
        Assert.True(GameSession.Find(Front + "TL_Env").GetComponent<BoxCollider>().enabled);
        // Clearing the reply gives later log-ins the server's default answer again.
        game_.Server.SetReply(300, null);
    }

    [Fact]
    public void TheBagIsReloadedFromTheBagTheServerSends()
    {
        // The server's bag: the player's items, with 30 coins more than the client counts.
        int coins = KnapsackManager.Instance.GetCoin();
        System.Text.Json.Nodes.JsonArray bag = new System.Text.Json.Nodes.JsonArray();
        foreach (KnapsackItem item in KnapsackManager.Instance.GetItems())
        {
            // Each item's count is sent unchanged except type 101, which gets 30 more, so the
            // reload shows up as the coin count rising by exactly 30.
            bag.Add(new System.Text.Json.Nodes.JsonObject { ["type"] = item.GetItemType(), ["num"] = item.GetNum() + (item.GetItemType() == 101 ? 30 : 0) });
        }
        int kinds = bag.Count;
        game_.Server.SetReply(20008, new System.Text.Json.Nodes.JsonObject { ["bag"] = bag });
        // The count of 20008 requests taken before the reset lets the check below prove that
        // ResetFromServer sent exactly one more.
        int sent = game_.Server.Received(20008).Count;
        RewardManager.Instance.ResetFromServer();
        Assert.True(GameSession.RunUntil(() => KnapsackManager.Instance.GetCoin() == coins + 30), "the bag was not reloaded");
        Assert.Equal(sent + 1, game_.Server.Received(20008).Count);
        // The number of item kinds stays the same, so the reload replaced the counts without
        // adding or dropping items.
        Assert.Equal(kinds, KnapsackManager.Instance.GetItems().Count);
        game_.Server.SetReply(20008, null);
        // Taking back the 30 extra coins returns the bag to its count before the test.
        KnapsackManager.Instance.Cost(101, 30);
    }

    [Fact]
    public void ADragOnTheIslandMovesTheCameraAgainstThePointer()
    {
        Transform camera = Camera.main.transform;
        Vector3 start = camera.position;
        // DragSensitive divides the pointer's pixel movement into world units, so the expected
        // moves below depend on it.
        float sensitive = MultiTouch.Instance.cameraMove.DragSensitive;
        // Pressed, then 10 px a frame: the drag starts past its tolerance, at the first move.
        Drag(new Vector3(400, 500, 0), new Vector3(10, 0, 0), 10);
        // The first of the 10 moves only passes the drag tolerance, so 9 × 10 = 90 px count, and
        // the camera moves 90 / sensitive to the left, against the pointer.
        Assert.Equal(start.x - 90 / sensitive, camera.position.x, 3);
        Assert.Equal(start.z, camera.position.z, 3);
        // Moving the pointer down on screen moves the camera forward in z by the same 90 /
        // sensitive.
        Drag(new Vector3(400, 500, 0), new Vector3(0, -10, 0), 10);
        Assert.Equal(start.z + 90 / sensitive, camera.position.z, 3);
        // The diagonal drag undoes both earlier drags, leaving the camera back where it started.
        Drag(new Vector3(400, 500, 0), new Vector3(-10, 10, 0), 10);
        Assert.Equal(start.x, camera.position.x, 3);
        Assert.Equal(start.z, camera.position.z, 3);
    }

    [Fact]
    public void TheCameraStopsAtTheEdgeOfTheMap()
    {
        Transform plane = MultiTouch.Instance.cameraMove.planeTrans;
        Vector3 start = plane.localPosition;
        // Forty moves of 100 px go far past the map's edge, so x stops at MultiTouch.Width.x while
        // z stays where it was.
        Drag(new Vector3(100, 500, 0), new Vector3(100, 0, 0), 40);
        Assert.Equal(MultiTouch.Instance.Width.x, plane.localPosition.x);
        Assert.Equal(start.z, plane.localPosition.z);
        // The plane is put back by hand because later tests start from its old position.
        plane.localPosition = start;
    }

    [Fact]
    public void APinchZoomsTheCameraWithinItsRangeAndTheDragAndTheIslandMarksFollowTheZoom()
    {
        MultiTouch touch = MultiTouch.Instance;
        Transform view = touch.cameraMove.viewSizeTrans;
        Transform mid = GameSession.Find(Main + "MidPanel").transform;
        Quaternion tilt = touch.transform.rotation;
        float start = view.localPosition.z;
        // 4 cm apart moves the view 2 units nearer; the drag slows with it and the marks grow.
        GameSession.Pinch(4 / 2.54f * 96);
        Assert.Equal(start + 2, view.localPosition.z, 3);
        // The drag sensitivity is 35 + 2.75 × (30 − z); for example, if start is 10, z becomes 12
        // and the sensitivity 84.5.
        Assert.Equal(35 + 2.75f * (30 - start - 2), touch.cameraMove.DragSensitive, 3);
        // The marks' scale is 0.8 + 0.4 × (z − 10) / 20; at z = 12 this gives 0.84.
        Assert.Equal(0.8f + 0.4f * (start + 2 - 10) / 20, mid.localScale.x, 3);
        // A 100 cm pinch is far beyond the range, so the zoom stops at ViewSizeMax and the marks
        // reach 1.2.
        GameSession.Pinch(100 / 2.54f * 96);
        Assert.Equal(touch.ViewSizeMax, view.localPosition.z);
        Assert.Equal(1.2f, mid.localScale.x, 3);
        // A negative distance zooms out: (start − max) units × 2 cm per unit brings the view back
        // to start.
        GameSession.Pinch((start - touch.ViewSizeMax) * 2 / 2.54f * 96);
        Assert.Equal(start, view.localPosition.z, 3);
        // The rotation and the IsPinch flag are reset by hand so that later drags are not taken as
        // part of a pinch.
        touch.transform.rotation = tilt;
        touch.cameraMove.IsPinch = false;
    }

    /// <summary>A press at from, moves of step each frame, and a release after the last; none raises an error.</summary>
    private static void Drag(Vector3 from, Vector3 step, int moves)
    {
        // LogsDuring returns the Exception and Error logs written while the action runs, so an
        // empty string means the drag raised none. The first 0.05 s frame registers the press
        // before the pointer moves.
        Assert.Equal(string.Empty, GameSession.LogsDuring(() =>
        {
            Input.mousePosition = from;
            Input.PressMouse(0);
            GameSession.Run(0.05f);
            for (int i = 0; i < moves; i++)
            {
                Input.mousePosition += step;
                GameSession.Run(0.05f);
            }
            Input.ReleaseMouse(0);
            GameSession.Run(0.05f);
        }, LogType.Exception, LogType.Error));
    }

    // The HUD's productivity, whose float this runtime prints to the last digit (120.00001%).
    private static double HudPercent()
    {
        // The text is parsed with the invariant culture after removing '%', then rounded to 3
        // places, so 120.00001 compares as 120.
        return Math.Round(double.Parse(GameSession.Text(Front + "TL_Env/TL_Env_label").TrimEnd('%'), System.Globalization.CultureInfo.InvariantCulture), 3);
    }
}
