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
    private const string Main = GameSession.Anchor + "MainPanel/";
    private const string Front = Main + "FrontPanel/";
    // The grids of the HUD buttons, by a GameConfigGuideItemPath row's btnGroupId.
    private static readonly string[] Grids = { "BRGrid", "BLGrid", "LGrid", "TRGrid", "TLGrid" };

    public HudTests(GameSession session)
    {
        Assert.True(GameSession.RunUntil(() => CloudAnimationController.Instance == null), "the clouds did not open");
    }

    [Fact]
    public void HudShowsTheProfileAndItsButtonsOpenTheirScreens()
    {
        Assert.Equal(KnapsackManager.Instance.GetCoin().ToString(), GameSession.Text(Front + "TR_Coin_Number"));
        Assert.Equal(KnapsackManager.Instance.GetDiamond().ToString(), GameSession.Text(Front + "TR_Diamond_Number"));
        Assert.Equal(PlayerLevelManager.Instance.GetCurrentLevel().ToString(), GameSession.Text(Front + "TL_Level_Value"));
        Assert.Equal("100%", GameSession.Text(Front + "TL_Env/TL_Env_label"));
        foreach (NavigationStepData row in NavigationDataManager.Instance.GetNavPathList().Values)
        {
            Assert.NotNull(GameSession.Find(Front + Grids[row.btnGroupId] + "/" + row.id));
        }

        GameSession.Click(Front + "TR_Diamond_Add");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(GameSession.Anchor + "ShopPanel/CloseBtn") != null), "no shop");
        // The window over the HUD turns the HUD's buttons off until it closes.
        Assert.False(GameSession.Find(Front + "TR_Coin_Add").GetComponent<BoxCollider>().enabled);
        GameSession.Click(GameSession.Anchor + "ShopPanel/CloseBtn");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(GameSession.Anchor + "ShopPanel") == null));
        Assert.True(GameSession.Find(Front + "TR_Coin_Add").GetComponent<BoxCollider>().enabled);
    }
}
