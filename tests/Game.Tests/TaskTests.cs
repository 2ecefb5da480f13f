using System;
using System.Collections.Generic;
using Base;
using UnityEngine;
using Xunit;

/// <summary>
/// Main tasks, daily tasks and achievements, the guide, level and experience rewards, and the
/// activities (festival, fund, log-in rewards, online gift), driven in the logged-in game.
/// </summary>
[Collection("Game")]
public class TaskTests
{
    private const string Main = GameSession.Anchor + "MainPanel/";
    private const string Front = Main + "FrontPanel/";
    private readonly GameSession game_;

    public TaskTests(GameSession game)
    {
        game_ = game;
        Assert.True(GameSession.RunUntil(() => CloudAnimationController.Instance == null), "the clouds did not open");
    }

    private static bool Shown(string path)
    {
        return GameSession.Find(path) != null;
    }

    private static void WaitFor(string path)
    {
        Assert.True(GameSession.RunUntil(() => Shown(path)), "not shown: " + path);
    }

    private static void WaitGone(string path)
    {
        Assert.True(GameSession.RunUntil(() => !Shown(path)), "still shown: " + path);
    }

    [Fact]
    public void MainTaskIsTakenAfterItsTalkThenCompletedForItsRewardAndTheNextGroupOpens()
    {
        const string list = Front + "MainTaskAnchor/MainTaskPanel/ListAnchor/TaskGrid/00";
        const string info = GameSession.Anchor + "MainTaskInfoPanel/";
        const string talk = GameSession.Anchor + "NpcDialog/";
        int coins = KnapsackManager.Instance.GetCoin();
        int exp = KnapsackManager.Instance.GetExp();

        GameSession.Click(Front + "LGrid/" + MainTaskManager.NOTIFY_ID);
        WaitFor(list);
        Assert.Equal("main_task_new", GameSession.Find(list + "/Anim/Status").GetComponent<UISprite>().spriteName);
        GameSession.Click(list);
        // The line's talk, two lines, then the line is taken.
        WaitFor(talk + "NextBtn");
        Assert.Equal("task_talk_1", GameSession.Text(talk + "NpcLeft/ContentLabel"));
        GameSession.Click(talk + "NextBtn");
        Assert.Equal("task_talk_2", GameSession.Text(talk + "NpcRight/ContentLabel"));
        GameSession.Click(talk + "NextBtn");
        WaitFor(info + "Btn");
        Assert.Single(game_.Server.Received(21305));
        Assert.Equal("main_task_title_101", GameSession.Text(info + "Title"));
        Assert.Equal("1/1", GameSession.Text(info + "UnitGrid/00/PB"));

        GameSession.Click(info + "Btn");
        WaitFor(talk + "NextBtn");
        GameSession.Click(talk + "NextBtn");
        // The next group of the line opens in its own detail screen.
        Assert.True(GameSession.RunUntil(() => Shown(info + "Title") && GameSession.Text(info + "Title") == "main_task_title_102"));
        Assert.Equal(coins + 100, KnapsackManager.Instance.GetCoin());
        Assert.Equal(exp + 20, KnapsackManager.Instance.GetExp());
        Assert.Equal("0/5", GameSession.Text(info + "UnitGrid/00/PB"));
        Assert.True(Shown(info + "ConfirmBtn"));
        GameSession.Click(info + "ConfirmBtn");
        WaitGone(info + "ConfirmBtn");
    }
}
