using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Base;
using UnityEngine;
using Xunit;

/// <summary>
/// The activities in the logged-in game: the festival, the fund, the log-in rewards and the online
/// gift. The activity screen opens as the activity building's tap opens it.
/// </summary>
[Collection("Game")]
public class ActivityTests
{
    private const string Active = GameSession.Anchor + "ActivePanel/";
    private const string Festival = Active + "Info/Info_Panel_5/";
    private const string Exchange = GameSession.Anchor + "FestivalExchangePanel/";
    private readonly GameSession game_;

    public ActivityTests(GameSession game)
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

    private static void Close(string panel)
    {
        if (Shown(panel + "CloseBtn"))
        {
            GameSession.Click(panel + "CloseBtn");
        }
        Assert.True(GameSession.RunUntil(() => !Shown(panel.TrimEnd('/'))), "still shown: " + panel);
    }

    /// <summary>The festival's times as the server pushes them (message 15), from now.</summary>
    private static void PushFestival(long begin, long end)
    {
        long now = GameManager.GetInstance().GetCurrentTime();
        new SocketNetCommand(20007, json => { }).Response("{\"sc\":0,\"msg\":[{\"type\":15,\"eventId\":101,\"beginTime\":"
            + (now + begin) + ",\"endTime\":" + (now + end) + "}]}");
    }

    /// <summary>A child of the festival's index-th good.</summary>
    private static GameObject Good(int index, string child)
    {
        return GameSession.Find(Festival + "Info_Panel_left/Info_Panel_5_Grid").transform.GetChild(index).gameObject.FindChildDeep(child);
    }

    [Fact]
    public void FestivalGoodsBoughtWithExchangedTokensWinTheFestivalHouse()
    {
        int lanterns = KnapsackManager.Instance.GetItemNum(7001);
        KnapsackManager.Instance.Reward(7001, 25);
        // Three hours and four minutes (and a little) left.
        PushFestival(-3600, 3 * 3600 + 4 * 60 + 30);
        try
        {
            ActivePanelController.Create(1);
            GameSession.Click(Active + "Info/Info_BtnGrid/101");
            WaitFor(Festival + "Info_Panel_right/Info_Panel_5_GetBtn");
            Assert.Equal("Ribbon", Good(0, "ResName").GetComponent<UILabel>().text);
            Assert.Equal("3", Good(1, "CostNum").GetComponent<UILabel>().text);
            Assert.Equal("0", GameSession.Text(Festival + "Info_Panel_left/Info_Panel_5_ResNum"));
            Assert.Equal("03", GameSession.Text(Festival + "Info_Panel_right/Info_Panel_5_H"));
            Assert.Equal("04", GameSession.Text(Festival + "Info_Panel_right/Info_Panel_5_M"));
            Assert.False(GameSession.Find(Festival + "Info_Panel_right/Info_Panel_5_GetBtn").GetComponent<UIButton>().isEnabled);

            // Five lanterns make a token: five exchanges take all 25.
            GameSession.Click(Festival + "Info_Panel_left/Info_Panel_5_ExchangeBtn");
            WaitFor(Exchange + "AddBtn");
            Assert.Equal("25", GameSession.Text(Exchange + "Knap_Top_Num"));
            for (int i = 0; i < 4; i++)
            {
                GameSession.Click(Exchange + "AddBtn");
            }
            Assert.Equal("25", GameSession.Text(Exchange + "Knap_L_Num"));
            Assert.False(GameSession.Find(Exchange + "AddBtn").GetComponent<UIButton>().isEnabled);
            GameSession.Click(Exchange + "ExchangeBtn");
            Assert.Equal(5, KnapsackManager.Instance.GetItemNum(7002));
            Assert.Equal(lanterns, KnapsackManager.Instance.GetItemNum(7001));
            Assert.Equal("0", GameSession.Text(Exchange + "Knap_Top_Num"));
            Close(Exchange);
            Assert.Equal("5", GameSession.Text(Festival + "Info_Panel_left/Info_Panel_5_ResNum"));

            // Each good is bought for tokens; the house is then claimed for the goods.
            Assert.True(UICamera.Click(Good(0, "Btn")));
            Assert.True(UICamera.Click(Good(1, "Btn")));
            Assert.Equal(0, KnapsackManager.Instance.GetItemNum(7002));
            Assert.False(Good(0, "Btn").activeSelf);
            Assert.True(GameSession.Find(Festival + "Info_Panel_right/Info_Panel_5_GetBtn").GetComponent<UIButton>().isEnabled);
            GameSession.Click(Festival + "Info_Panel_right/Info_Panel_5_GetBtn");
            Assert.Equal(1, BuildingManager.Instance.GetCollectNumByConfigId(7000));
            Assert.Equal(0, KnapsackManager.Instance.GetItemNum(7003));
            Assert.Equal(0, KnapsackManager.Instance.GetItemNum(7004));
            WaitFor(Festival + "Info_Panel_final/Info_final_Panel_5_Build_Desc2");
            Assert.Equal("Festival house claimed", GameSession.Text(Festival + "Info_Panel_final/Info_final_Panel_5_Build_Desc2"));
            Assert.True(GameSession.RunUntil(() => game_.Server.Received(23102).Count == 1));
        }
        finally
        {
            BuildingManager.Instance.ChangeCollectDict(7000, -BuildingManager.Instance.GetCollectNumByConfigId(7000));
            Close(Active);
            PushFestival(-7200, -3600);
        }
    }

    [Fact]
    public void FestivalShowsOnlyInItsTimeAndAGoodIsRefusedWithTooFewTokens()
    {
        try
        {
            // Not begun: no festival tab.
            PushFestival(3600, 7200);
            ActivePanelController.Create(1);
            WaitFor(Active + "Info/Info_BtnGrid/1");
            Assert.False(Shown(Active + "Info/Info_BtnGrid/101"));
            Close(Active);

            // Running, with one token where the bell costs three: the shortfall is offered, no bell bought.
            PushFestival(-60, 3600);
            KnapsackManager.Instance.Reward(7002, 1);
            ActivePanelController.Create(1);
            GameSession.Click(Active + "Info/Info_BtnGrid/101");
            WaitFor(Festival + "Info_Panel_right/Info_Panel_5_GetBtn");
            Assert.True(UICamera.Click(Good(1, "Btn")));
            WaitFor(GameSession.Anchor + "ResListPanel/ConfirmBtn");
            Assert.Equal(0, KnapsackManager.Instance.GetItemNum(7004));
            Assert.Equal(1, KnapsackManager.Instance.GetItemNum(7002));
            GameSession.Find(GameSession.Anchor + "ResListPanel").GetComponent<UIComponent>().End();
        }
        finally
        {
            KnapsackManager.Instance.Cost(7002, KnapsackManager.Instance.GetItemNum(7002));
            Close(GameSession.Anchor + "ResListPanel/");
            Close(Active);
            PushFestival(-7200, -3600);
        }
    }
}
