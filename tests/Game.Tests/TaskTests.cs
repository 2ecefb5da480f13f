/*
 * Drives main tasks, daily tasks, achievements and experience rewards through the logged-in game's
 * UI with xUnit. Every test in the "Game" collection receives the same GameSession, so coins,
 * diamonds, experience and level carry over from one test to the next. For that reason each test
 * reads its baselines first and checks its rewards against them, not against fixed totals.
 * Outcomes are checked in three places: UI paths, manager singletons, and the messages
 * game_.Server recorded. The experience tests change exp and level directly and restore them in
 * finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Base;
using UnityEngine;
using Xunit;
using static GameSession;

/// <summary>
/// Main tasks, daily tasks and achievements, the guide, level and experience rewards, and the
/// activities (festival, fund, log-in rewards, online gift), driven in the logged-in game.
/// </summary>
[Collection("Game")]
public class TaskTests
{
    private const string Main = GameSession.Anchor + "MainPanel/";
    private const string Front = Main + "FrontPanel/";
    /// <summary>
    /// Used only for its Server, which records the messages the client sends and can be given a
    /// reply per message id; all other calls go through the static GameSession members.
    /// </summary>
    private readonly GameSession game_;

    public TaskTests(GameSession game)
    {
        game_ = game;
        // This runs before every test. RunUntil steps the game until the clouds' controller is
        // gone and fails the test otherwise, so no test starts clicking while the cloud transition
        // is still on screen.
        Assert.True(GameSession.RunUntil(() => CloudAnimationController.Instance == null), "the clouds did not open");
    }

    [Fact]
    public void MainTaskIsTakenAfterItsTalkThenCompletedForItsRewardAndTheNextGroupOpens()
    {
        const string list = Front + "MainTaskAnchor/MainTaskPanel/ListAnchor/TaskGrid/00";
        const string info = GameSession.Anchor + "MainTaskInfoPanel/";
        const string talk = GameSession.Anchor + "NpcDialog/";
        // Read first so the later check (coins + 100) holds whatever coins earlier tests left.
        int coins = KnapsackManager.Instance.GetCoin();

        // The main-task button in LGrid is the child named after MainTaskManager.NOTIFY_ID.
        GameSession.Click(Front + "LGrid/" + MainTaskManager.NOTIFY_ID);
        WaitFor(list);
        // A line new to the list grows in (0.35 s), and a click meanwhile is ignored.
        GameSession.Run(0.5f);
        // Waiting the full 0.5 s before clicking matters, because a click during the 0.35 s
        // grow-in would be ignored.
        Assert.Equal("main_task_new", GameSession.Find(list + "/Anim/Status").GetComponent<UISprite>().spriteName);
        GameSession.Click(list);
        // The line's talk, two lines, then the line is taken.
        WaitFor(talk + "NextBtn");
        Assert.Equal("Captain, our goods need a home.", GameSession.Text(talk + "NpcLeft/ContentLabel"));
        GameSession.Click(talk + "NextBtn");
        Assert.Equal("A warehouse would keep them safe.", GameSession.Text(talk + "NpcRight/ContentLabel"));
        GameSession.Click(talk + "NextBtn");
        WaitFor(info + "Btn");
        // Taking the task shows up as exactly one 21305 message recorded by the server.
        Assert.True(GameSession.RunUntil(() => game_.Server.Received(21305).Count == 1));
        Assert.Equal("A place for goods", GameSession.Text(info + "Title"));
        Assert.Equal("1/1", GameSession.Text(info + "UnitGrid/00/PB"));

        GameSession.Click(info + "Btn");
        WaitFor(talk + "NextBtn");
        GameSession.Click(talk + "NextBtn");
        // The next group of the line opens in its own detail screen.
        Assert.True(GameSession.RunUntil(() => Shown(info + "Title") && GameSession.Text(info + "Title") == "Diamond deal"));
        // The finished task's 100 coins are already credited by the time the next group's title
        // appears.
        Assert.Equal(coins + 100, KnapsackManager.Instance.GetCoin());
        // The new group's task starts from zero progress, at 0 of 5.
        Assert.Equal("0/5", GameSession.Text(info + "UnitGrid/00/PB"));
        Assert.True(Shown(info + "ConfirmBtn"));
        GameSession.Click(info + "ConfirmBtn");
        // Confirming closes the detail screen, so the test ends with no task screen open.
        WaitGone(info + "ConfirmBtn");
    }

    [Fact]
    public void DailyTaskClaimedForItsRewardAndPointsThenThePointBoxOpens()
    {
        const string daily = GameSession.Anchor + "TaskPanel/DailyTask/";
        // Coins and experience are taken as baselines so the claim's +20 and +6 can be checked
        // relative to them.
        int coins = KnapsackManager.Instance.GetCoin();
        int exp = KnapsackManager.Instance.GetExp();

        Tap(BuildingType.Task);
        WaitFor(daily + "Task_Grid/00/Anim/GetBtn");
        Assert.Equal("Stock up", GameSession.Text(daily + "Task_Grid/00/Anim/Name"));
        // The notify counter shows one claimable task before the claim and drops to "0" after it.
        Assert.Equal("1", GameSession.Text(daily + "Btn_Notify_Value"));
        // The unfinished task shows its progress and no claim.
        Assert.Equal("Big spender", GameSession.Text(daily + "Task_Grid/01/Anim/Name"));
        Assert.False(Shown(daily + "Task_Grid/01/Anim/GetBtn"));
        Assert.True(Shown(daily + "Task_Grid/01/Anim/ProgressBar"));

        GameSession.Click(daily + "Task_Grid/00/Anim/GetBtn");
        // The claim adds 10 points, and the point bar's label reaching "10" shows the client has
        // applied it.
        Assert.True(GameSession.RunUntil(() => GameSession.Text(daily + "TaskPB/ValueLabel") == "10"));
        // The claim is answered on the client (BuildTaskServer) and reaches the server in the next batch.
        Assert.True(GameSession.RunUntil(() => game_.Server.Received(21302).Count == 1));
        // Id 1 is the claimed task's id.
        Assert.Equal(1, (int)game_.Server.Received(21302)[0]["id"]);
        Assert.Equal(coins + 20, KnapsackManager.Instance.GetCoin());
        Assert.Equal(exp + 6, KnapsackManager.Instance.GetExp());
        Assert.Equal("0", GameSession.Text(daily + "Btn_Notify_Value"));

        // The 10-point box is reached; its claim goes to the server (21303), whose reward is
        // listed and credited when the list closes.
        Assert.True(Shown(daily + "TaskPB/TaskPB_Step/00/Effect"));
        Assert.False(Shown(daily + "TaskPB/TaskPB_Step/01/Effect"));
        int diamonds = KnapsackManager.Instance.GetDiamond();
        // The reply is set before the click so the 21303 answer carries one item of type 102.
        // Below, that item is counted as a single diamond.
        game_.Server.SetReply(21303, new JsonObject { ["rewardInfo"] = new JsonArray(new JsonObject { ["type"] = 102, ["num"] = 1 }) });
        GameSession.Click(daily + "TaskPB/TaskPB_Step/00/TaskEndBtn");
        WaitFor(GameSession.Anchor + "RewardListPanel/ConfirmBtn");
        // This clears the 21303 reply set above once the list is showing, so later 21303 messages
        // are not answered with it.
        game_.Server.SetReply(21303, null);
        Assert.Equal(1, (int)game_.Server.Received(21303)[0]["id"]);
        Assert.True(GameTaskManager.Instance.IsBoxGot(GameTaskManager.Instance.DailyBoxList[0]));
        GameSession.Click(GameSession.Anchor + "RewardListPanel/ConfirmBtn");
        // The diamond arrives only after the list is confirmed, not when the box is claimed.
        Assert.True(GameSession.RunUntil(() => KnapsackManager.Instance.GetDiamond() == diamonds + 1));
        GameSession.Click(GameSession.Anchor + "TaskPanel/CloseBtn");
        WaitGone(GameSession.Anchor + "TaskPanel");
    }

    [Fact]
    public void AchievementClaimOpensTheNextOfItsChainAndItsPointsReachTheBox()
    {
        const string ach = GameSession.Anchor + "TaskPanel/AchTask/";
        int diamonds = KnapsackManager.Instance.GetDiamond();

        Tap(BuildingType.Task);
        WaitFor(ach + "Task_Grid/00/Anim/GetBtn");
        Assert.Equal("New captain", GameSession.Text(ach + "Task_Grid/00/Anim/Name"));
        // The next of the chain waits for this one's claim.
        Assert.False(Shown(ach + "Task_Grid/01"));
        Assert.False(Shown(ach + "TaskPB/TaskPB_End/Effect"));

        GameSession.Click(ach + "Task_Grid/00/Anim/GetBtn");
        // After the claim, row 00 is reused for the chain's next achievement rather than a new row
        // being added.
        Assert.True(GameSession.RunUntil(() => Shown(ach + "Task_Grid/00/Anim/Name") && GameSession.Text(ach + "Task_Grid/00/Anim/Name") == "Rising captain"));
        Assert.Equal("(1/5)", GameSession.Text(ach + "Task_Grid/00/Anim/ProgressValue"));
        // Claiming "New captain" pays 2 diamonds and 10 of item 100009.
        Assert.Equal(diamonds + 2, KnapsackManager.Instance.GetDiamond());
        Assert.Equal(10, KnapsackManager.Instance.GetItemNum(100009));

        // 10 points reach the first box, claimed through 21304 for the box's reward.
        Assert.Equal("10", GameSession.Text(ach + "TaskPB/ValueLabel"));
        Assert.True(Shown(ach + "TaskPB/TaskPB_End/Effect"));
        GameSession.Click(ach + "TaskPB/TaskPB_End/TaskEndBtn");
        // The box's reward is listed, and credited when the list closes.
        WaitFor(GameSession.Anchor + "RewardListPanel/ConfirmBtn");
        Assert.True(GameTaskManager.Instance.IsBoxGot(GameTaskManager.Instance.AchBoxList[0]));
        Assert.Equal("1", GameSession.Text(GameSession.Anchor + "RewardListPanel/RewardGrid/00/NumLabel"));
        GameSession.Click(GameSession.Anchor + "RewardListPanel/ConfirmBtn");
        // The box adds one more diamond, so the total is diamonds + 3: 2 from the claim and 1 from
        // the box.
        Assert.True(GameSession.RunUntil(() => KnapsackManager.Instance.GetDiamond() == diamonds + 3));
        // After the first box, the end label moves on to the next threshold, 30 points.
        Assert.Equal("30 points", GameSession.Text(ach + "TaskPB/TaskPB_End/NameLabel"));
        GameSession.Click(GameSession.Anchor + "TaskPanel/CloseBtn");
        WaitGone(GameSession.Anchor + "TaskPanel");
    }

    /// <summary>
    /// Builds a reward of item 100003, which these tests spend and reward as experience.
    /// ProcessCurrency on that reward raises experience and triggers any threshold it crosses.
    /// </summary>
    private static RewardInfo Exp(int num)
    {
        RewardInfo reward = new RewardInfo();
        reward.AddItem(KnapsackItem.Create(100003, num));
        return reward;
    }

    [Fact]
    public void ExperienceRewardsPayAtTheirThresholdAndTheLevelUpShowsItsRewardsAndUnlocks()
    {
        // A top layer: under the UI camera, over every screen.
        const string levelUp = "/UI Root/Camera/LevelUpPanel/";
        const string expReward = GameSession.Anchor + "ExpRewardPanel/";
        int exp = KnapsackManager.Instance.GetExp();
        int level = PlayerLevelManager.Instance.mCurrentLevel;
        Assert.Equal(1, level);
        // From 1 exp: the first reward (25 exp, 10 coins) is before level 2 (50 exp, 100 coins).
        KnapsackManager.Instance.Cost(100003, exp);
        RewardManager.Instance.ProcessCurrency(Exp(1));
        int coins = KnapsackManager.Instance.GetCoin();
        try
        {
            // Going from 1 to 24 experience stays under the 25 threshold, so no reward panel
            // opens.
            RewardManager.Instance.ProcessCurrency(Exp(23));
            Assert.False(Shown(expReward));
            // One more point makes 25, which pays the first reward's 10 coins.
            RewardManager.Instance.ProcessCurrency(Exp(1));
            WaitFor(expReward + "btn_confirm");
            Assert.Equal("X10", GameSession.Text(expReward + "RewardGrid/00/NumLabel"));
            Assert.Equal(coins + 10, KnapsackManager.Instance.GetCoin());
            GameSession.Click(expReward + "btn_confirm");
            WaitGone(expReward);

            // 25 more makes 50, reaching level 2 and its 100 coins, so coins total coins + 110 (10
            // + 100).
            RewardManager.Instance.ProcessCurrency(Exp(25));
            WaitFor(levelUp + "MaskBtn");
            Assert.Equal("2", GameSession.Text(levelUp + "Step_1/LevelLabel"));
            Assert.Equal("2", GameSession.Text(Front + "TL_Level_Value"));
            Assert.Equal(coins + 110, KnapsackManager.Instance.GetCoin());
            // Three steps: the level, its rewards, what it unlocks (a second factory).
            GameSession.Click(levelUp + "MaskBtn");
            Assert.Equal("X100", GameSession.Text(levelUp + "Step_2/RewardGrid/00/NumLabel"));
            GameSession.Click(levelUp + "MaskBtn");
            Assert.True(Shown(levelUp + "Step_3/OpenGrid/00"));
            // Only one unlock is listed at level 2, so a second cell must not be shown.
            Assert.False(Shown(levelUp + "Step_3/OpenGrid/01"));
            GameSession.Click(levelUp + "MaskBtn");
            WaitGone(levelUp);
        }
        finally
        {
            // Back to the level and experience the game had.
            KnapsackManager.Instance.Cost(100003, KnapsackManager.Instance.GetExp());
            // Restoring in this order, zero then the saved amount, leaves experience exactly as it
            // was whatever the test reached. Reward is used here and not ProcessCurrency, and is
            // not expected to fire rewards again.
            KnapsackManager.Instance.Reward(100003, exp);
            // Level is written back directly, since restoring experience does not lower a level
            // already reached.
            PlayerLevelManager.Instance.mCurrentLevel = level;
        }
    }

    [Fact]
    public void FromNoExperienceAsANewRoleHasTheFirstGainPaysTheRewardItCrosses()
    {
        const string expReward = GameSession.Anchor + "ExpRewardPanel/";
        int exp = KnapsackManager.Instance.GetExp();
        int level = PlayerLevelManager.Instance.mCurrentLevel;
        KnapsackManager.Instance.Cost(100003, exp);
        // Coins are read after experience is zeroed, so the +10 check counts only the reward
        // crossed below.
        int coins = KnapsackManager.Instance.GetCoin();
        try
        {
            // 30 at once from 0 passes the first reward (25 exp, 10 coins), not level 2 (50 exp).
            RewardManager.Instance.ProcessCurrency(Exp(30));
            // Only the experience-reward panel is waited for here: at 30 experience, level 2's 50
            // has not been reached, so no level-up screen comes.
            WaitFor(expReward + "btn_confirm");
            Assert.Equal("X10", GameSession.Text(expReward + "RewardGrid/00/NumLabel"));
            Assert.Equal(coins + 10, KnapsackManager.Instance.GetCoin());
            GameSession.Click(expReward + "btn_confirm");
            WaitGone(expReward);
        }
        finally
        {
            KnapsackManager.Instance.Cost(100003, KnapsackManager.Instance.GetExp());
            KnapsackManager.Instance.Reward(100003, exp);
            // The level is restored in case the session's experience was already near a level
            // threshold before the test.
            PlayerLevelManager.Instance.mCurrentLevel = level;
        }
    }
}
