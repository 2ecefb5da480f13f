using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Base;
using UnityEngine;
using Xunit;
using static GameSession;

/// <summary>
/// The island's building jobs: building, moving, turning and storing buildings, speed-ups,
/// production and farming, trees, the warehouse and buying what is missing, driven in the logged-in
/// game as the player drives them (the HUD's buttons, taps and drags on the island).
/// </summary>
[Collection("Game")]
public class BuildingTests : IDisposable
{
    private const string Main = GameSession.Anchor + "MainPanel/";
    private const string Check = Main + "CheckTools/CheckGrid/";
    private const string Create = GameSession.Anchor + "CreateBuildingPanel/";
    private const string Production = GameSession.Anchor + "ProductionPanel/";
    private readonly GameSession game_;

    public BuildingTests(GameSession game)
    {
        game_ = game;
        Assert.True(GameSession.RunUntil(() => CloudAnimationController.Instance == null), "the clouds did not open");
        ViewBack();
    }

    public void Dispose()
    {
        ViewBack();
    }

    /// <summary>The view back over the start of the island (a close-up of a building leaves it there).</summary>
    private static void ViewBack()
    {
        GameSession.Find("/CameraRig").transform.localPosition = new Vector3(3.75f, 0, -0.15f);
    }

    /// <summary>The middle of the building's collider, where the pointer aims to press it.</summary>
    private static Vector3 Middle(Building b)
    {
        return b.transform.TransformPoint(b.GetComponent<BoxCollider>().center);
    }

    /// <summary>The island's ground under a cell (the pointer aims at the ground there).</summary>
    private static Vector3 Ground(int x, int z)
    {
        return new Vector3(x * 0.75f + 0.3f, -1f, z * 0.75f + 0.3f);
    }

    /// <summary>The pointer pressed on the building (held for a long press first when asked), dragged to the cell and let go.</summary>
    private static void Drag(Building b, int x, int z, bool longPress = false)
    {
        GameSession.Drag(Camera.main.WorldToScreenPoint(Middle(b)), Camera.main.WorldToScreenPoint(Ground(x, z)), longPress ? 1.6f : 0.05f);
    }

    /// <summary>The HUD's build button, the tab and the card: the new building waits in the middle of the view to be placed.</summary>
    private static Building Card(int tab, int configId)
    {
        GameSession.Click(Main + "FrontPanel/BRGrid/101");
        GameSession.Click(Create + "Info_Btn" + tab);
        GameSession.Click(Create + "Info_CardScrollView/Info_CardScrollView_Grid/" + configId);
        GameSession.Run(0.2f);
        return BaseBehavior.GetControllerObj<Building>(MultiTouch.Instance.Reg);
    }

    /// <summary>The card of the build screen's tab dragged to the cell (x, z), confirmed, and the screen closed.</summary>
    private static Building Place(int tab, int configId, int x, int z)
    {
        Building b = Card(tab, configId);
        Drag(b, x, z);
        GameSession.Click(Check + "CheckToolsCheck");
        GameSession.Run(0.2f);
        CloseCreatePanel();
        return b;
    }

    private static void CloseCreatePanel()
    {
        GameSession.Click(GameSession.Anchor + "MaskPanel/Mask");
        Assert.True(GameSession.RunUntil(() => CreateBuildingPanelController.Instance == null));
    }

    /// <summary>Time on the island passes (the clock the server's replies set: the queued commands are sent first).</summary>
    private static void Later(int seconds)
    {
        GameSession.Run(9);
        GameManager.GetInstance().SetCurrentTime(GameManager.GetInstance().GetCurrentTime() + seconds);
    }

    private static void ClockNow()
    {
        GameManager.GetInstance().SetCurrentTime(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
    }

    private static int Num(int type)
    {
        return KnapsackManager.Instance.GetItemNum(type);
    }

    [Fact]
    public void BuildingIsPaidPlacedBuiltMovedAndTurned()
    {
        int coins = Num(101);
        Building b = Card(1, 1000);
        // A cell its own raised collider stands in front of, on the way from the view to the ground.
        Drag(b, 6, 7);
        GameSession.Click(Check + "CheckToolsCheck");
        GameSession.Run(0.2f);
        Assert.NotEqual(0, b.ID);
        Assert.Equal(coins - 100, Num(101));
        Assert.Equal(new Vector3(6, 0, 7), b.data.Position);
        Assert.False(b.data.CreateFlag);
        Assert.False(b.Model.activeSelf);
        CloseCreatePanel();

        // A minute later a tap finishes it.
        Later(61);
        Tap(Middle(b));
        ClockNow();
        Assert.True(GameSession.RunUntil(() => b.Model.activeSelf));
        Assert.True(b.data.CreateFlag);

        // A long press lifts it to be moved; the drag and a turn are sent when it is put down.
        Drag(b, 6, 0, true);
        Assert.True(b.editorStatus);
        GameSession.Click(Check + "CheckToolsRotate");
        GameSession.Click(Check + "CheckToolsCheck");
        GameSession.Run(0.2f);
        Assert.False(b.editorStatus);
        Assert.Equal(new Vector3(6, 0, 0), b.data.Position);
        Assert.Equal(90, b.Euler);

        List<JsonObject> sent = game_.Sent(21001);
        Assert.Equal(new[] { 1, 4, 2, 5 }, sent.FindAll(c => (int)c["id"] == b.ID).ConvertAll(c => (int)c["operType"]).ToArray());
        KnapsackManager.Instance.Reward(101, 100);
    }

    [Fact]
    public void EachCardTheBuildScreenOffersPutsItsBuildingInTheView()
    {
        const string Grid = Create + "Info_CardScrollView/Info_CardScrollView_Grid/";
        GameSession.Click(Main + "FrontPanel/BRGrid/101");
        for (int tab = 1; tab <= 5; tab++)
        {
            GameSession.Click(Create + "Info_Btn" + tab);
            List<string> cards = new List<string>();
            foreach (Transform card in GameSession.Find(Grid).transform)
            {
                if (card.Find("BCI_Normal").gameObject.activeInHierarchy)
                {
                    cards.Add(card.name);
                }
            }
            foreach (string card in cards)
            {
                GameSession.Click(Grid + card);
                GameSession.Run(0.2f);
                Assert.True(MultiTouch.Instance.Reg != null, "card " + card + " put no building in the view");
                Assert.Equal(int.Parse(card), BaseBehavior.GetControllerObj<Building>(MultiTouch.Instance.Reg).config.Id);
                GameSession.Click(Check + "CheckToolsCancel");
                Assert.True(GameSession.RunUntil(() => MultiTouch.Instance.Reg == null));
            }
        }
        CloseCreatePanel();
    }

    [Fact]
    public void BuildingStoredBackIsPlacedAgainFree()
    {
        int coins = Num(101);
        Building b = Place(3, 3000, 0, 4);
        Assert.Equal(coins - 20, Num(101));

        // A long press lifts it; the store button sends it back to the warehouse.
        Tap(Middle(b), 1.6f);
        Assert.True(b.editorStatus);
        int id = b.ID;
        GameSession.Click(Check + "CheckToolsRollback");
        Assert.True(GameSession.RunUntil(() => b.Behavior == null));
        Assert.Null(BuildingManager.Instance.GetBuildingByID(id));
        Assert.Equal(1, BuildingManager.Instance.GetCollectNumByConfigId(3000));

        // Its card shows the stored copy, and placing it costs nothing.
        b = Place(3, 3000, 0, 4);
        Assert.Equal(coins - 20, Num(101));
        Assert.Equal(0, BuildingManager.Instance.GetCollectNumByConfigId(3000));
        Assert.Contains(game_.Sent(21008), c => (int)c["buildId"] == id);
        KnapsackManager.Instance.Reward(101, 20);
    }

    /// <summary>The material dragged from the production screen and dropped on the queue's box.</summary>
    private static void DropMaterial(int box)
    {
        GameSession.Drag(GameSession.Find(Production + "Info_MaterialGrid/MaterialItem/ResSpr"), GameSession.Find(Production + "Info_QueueGrid/Touch_Box" + box));
        GameSession.Run(0.1f);
    }

    private static void CloseProduction()
    {
        GameSession.Click(GameSession.Anchor + "CloseUpMaskPanel/Box");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(Production) == null));
    }

    [Fact]
    public void FactoryProducesFromItsMaterialsAndIsHarvested()
    {
        Building factory = BuildingManager.Instance.GetBuildingByID(1);
        int wheat = Num(1001), goods = Num(2001);
        Tap(Middle(factory));
        Assert.True(GameSession.RunUntil(() => GameSession.Find(Production) != null));
        GameSession.Run(1.6f);
        DropMaterial(0);
        Assert.Equal(wheat - 2, Num(1001));
        Assert.Equal(1, ((ProductionBuildingData)factory.data).ProduceQueue.Count);
        CloseProduction();
        Assert.Contains(game_.Sent(21004), c => (int)c["type"] == 1 && (int)c["resProduce"][0]["resource"] == 2001);

        // Two minutes later the goods are ready, and a tap harvests them.
        Later(121);
        GameSession.Run(1.1f);
        Tap(Middle(factory));
        ClockNow();
        Assert.True(GameSession.RunUntil(() => Num(2001) == goods + 1));
        Assert.Empty(((ProductionBuildingData)factory.data).ProduceQueue);
        KnapsackManager.Instance.Reward(1001, 2);
    }

    [Fact]
    public void DiamondsFinishAConstructionAndSpeedUpProduction()
    {
        // The factory still being built: a tap shows its countdown, whose diamond finishes it.
        Building site = BuildingManager.Instance.GetBuildingByID(3);
        int diamonds = Num(102), goods = Num(2001);
        Tap(Middle(site));
        Assert.Equal("1", ShownFlash().transform.Find("Info_Diamond").GetComponent<UILabel>().text);
        UICamera.Click(ShownFlash());
        GameSession.Run(0.2f);
        Assert.Equal(diamonds - 1, Num(102));
        Assert.Equal(0, site.data.BuildEndTime);
        Tap(Middle(site));
        Assert.True(GameSession.RunUntil(() => site.Model.activeSelf));
        Assert.Contains(game_.Sent(20005), c => (int)c["type"] == (int)DiamondFinishType.FinishBuilding && (int)c["id"] == 3);

        // Its first goods are bought out of their two minutes by a diamond on the queue's first box.
        Tap(Middle(site));
        Assert.True(GameSession.RunUntil(() => GameSession.Find(Production) != null));
        GameSession.Run(1.6f);
        DropMaterial(0);
        GameSession.Run(1.1f);
        Assert.Equal("1", GameSession.Text(Production + "Info_QueueGrid/Touch_Box0/CostBtn/CostNum"));
        GameSession.Click(Production + "Info_QueueGrid/Touch_Box0/CostBtn");
        Assert.True(GameSession.RunUntil(() => Num(2001) == goods + 1));
        Assert.Equal(diamonds - 2, Num(102));
        Assert.Empty(((ProductionBuildingData)site.data).ProduceQueue);
        CloseProduction();
        Assert.Contains(game_.Sent(21006), c => (int)c["buildId"] == 3 && (int)c["type"] == 0);
        KnapsackManager.Instance.Reward(102, 2);
        KnapsackManager.Instance.Reward(1001, 2);
    }

    [Fact]
    public void WarehouseIsUpgradedForItsCostUpToItsLastLevel()
    {
        const string Panel = GameSession.Anchor + "WarehousePanel/";
        Building warehouse = BuildingManager.Instance.GetBuildingByID(2);
        int coins = Num(101);
        Tap(Middle(warehouse));
        Assert.True(GameSession.RunUntil(() => GameSession.Find(Panel) != null));
        GameSession.Run(1.6f);
        GameSession.Click(Panel + "UpPanelBtn");
        Assert.Equal("50", GameSession.Text(Panel + "Up/Up_Desc/Up_Desc_From_Num"));
        Assert.Equal("100", GameSession.Text(Panel + "Up/Up_Desc/Up_Desc_To_Num"));
        GameSession.Click(Panel + "Up/Up_Btn");
        Assert.True(GameSession.RunUntil(() => ((WarehouseBuildingData)warehouse.data).CurrentLevel == 2));
        Assert.Equal(coins - 100, Num(101));
        Assert.Equal(100, WarehouseManager.Instance.GetCurrentCapacity(8000));

        // At the last level the upgrade tab says so, and its button spends nothing.
        GameSession.Click(Panel + "UpPanelBtn");
        Assert.Null(GameSession.Find(Panel + "Up/Up_Desc"));
        GameSession.Click(Panel + "Up/Up_Btn");
        GameSession.Click(GameSession.Anchor + "CloseUpMaskPanel/Box");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(Panel) == null));
        Assert.Equal(coins - 100, Num(101));
        Assert.Single(game_.Sent(21002));
        KnapsackManager.Instance.Reward(101, 100);
    }

    [Fact]
    public void MissingCoinsAreBoughtWithDiamondsAndTheBuildingGoesAhead()
    {
        const string Lack = GameSession.Anchor + "ResListPanel/";
        int coins = Num(101), diamonds = Num(102);
        KnapsackManager.Instance.Cost(101, coins - 15);
        Building b = Card(3, 3000);
        Drag(b, 0, 2);
        GameSession.Click(Check + "CheckToolsCheck");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(Lack) != null));
        Assert.Equal(0, b.ID);
        // Five coins short, at a tenth of a diamond each.
        Assert.Equal("1", GameSession.Text(Lack + "ConfirmBtn/CostTable/Cost_Num"));
        GameSession.Click(Lack + "ConfirmBtn");
        Assert.True(GameSession.RunUntil(() => b.ID != 0));
        Assert.Null(GameSession.Find(Lack));
        Assert.Equal(0, Num(101));
        Assert.Equal(diamonds - 1, Num(102));
        CloseCreatePanel();
        Assert.Contains(game_.Sent(21003), c => (int)c["buyInfo"][0]["type"] == 101 && (int)c["buyInfo"][0]["num"] == 5);
        KnapsackManager.Instance.Reward(101, coins);
        KnapsackManager.Instance.Reward(102, 1);
    }

    [Fact]
    public void AFullQueueRefusesMoreUntilAPlaceIsBoughtWithDiamonds()
    {
        Building factory = BuildingManager.Instance.GetBuildingByID(1);
        ProductionBuildingData data = (ProductionBuildingData)factory.data;
        int wheat = Num(1001), goods = Num(2001), diamonds = Num(102);
        Tap(Middle(factory));
        Assert.True(GameSession.RunUntil(() => GameSession.Find(Production) != null));
        GameSession.Run(1.6f);
        DropMaterial(0);
        DropMaterial(1);
        Assert.Equal(wheat - 2, Num(1001));
        Assert.Single(data.ProduceQueue);
        // The refusal's tip over the factory plays and ends, following the factory to its last frame.
        Assert.Empty(LogsDuring(() =>
        {
            WaitFor("/UI Root/Camera/BoiTipPanel");
            WaitGone("/UI Root/Camera/BoiTipPanel");
        }, LogType.Exception));

        // The next place costs 5 diamonds; bought, it takes the second goods.
        GameSession.Click(Production + "Info_QueueGrid/Touch_Box1");
        GameSession.Click(GameSession.Anchor + "ResListPanel/ConfirmBtn");
        Assert.True(GameSession.RunUntil(() => data.QueueCount == 2));
        Assert.Equal(diamonds - 5, Num(102));
        DropMaterial(1);
        Assert.Equal(wheat - 4, Num(1001));
        Assert.Equal(2, data.ProduceQueue.Count);
        CloseProduction();
        Assert.Contains(game_.Sent(21005), c => (int)c["buildId"] == 1);

        // Both are harvested once their time is up.
        Later(241);
        GameSession.Run(1.1f);
        Tap(Middle(factory));
        Assert.True(GameSession.RunUntil(() => Num(2001) == goods + 1));
        GameSession.Run(1.1f);
        Tap(Middle(factory));
        ClockNow();
        Assert.True(GameSession.RunUntil(() => Num(2001) == goods + 2));
        KnapsackManager.Instance.Reward(1001, 4);
        KnapsackManager.Instance.Reward(102, 5);
    }

    /// <summary>The tool's icon at the index dragged out and over the building, then dropped.</summary>
    private static void DragOver(string grid, int index, Building b)
    {
        GameSession.DragOver(GameSession.Find(grid).transform.GetChild(index).GetComponentInChildren<UIDragDropItemListener>().gameObject, b.gameObject);
    }

    [Fact]
    public void TreeIsSpedUpWithDiamondsThenReapedByDraggingItsIconOverIt()
    {
        const string Tool = Main + "BuildingTools/TreeTool/";
        int coins = Num(101), diamonds = Num(102), fruit = Num(1002);
        Building tree = Place(5, 6000, 6, 5);
        TreeBuildingData data = (TreeBuildingData)tree.data;
        Assert.Equal(coins - 10, Num(101));
        Assert.Equal(Base.TreesState.Growing, data.Current);

        // A tap opens its tool with the countdown (a tap within 50 ms of placing would count as a long
        // press); a diamond ends it.
        GameSession.Run(1);
        Tap(Middle(tree));
        GameSession.Run(1.1f);
        Assert.Equal("1", GameSession.Text(Tool + "FieldFlashItem/Info_Diamond/Info_Diamond_Label"));
        GameSession.Click(Tool + "FieldFlashItem/Info_Diamond");
        Assert.True(GameSession.RunUntil(() => data.Current == Base.TreesState.Reap));
        Assert.Equal(diamonds - 1, Num(102));

        // Ripe, its tool offers the reap icon; dragged over the tree, the fruit is picked.
        Tap(Middle(tree));
        DragOver(Tool + "DragContainer/ArcGrid", 0, tree);
        Assert.True(GameSession.RunUntil(() => Num(1002) == fruit + 1));
        Assert.Equal(Base.TreesState.Growing, data.Current);
        List<JsonObject> sent = game_.Sent(21015);
        Assert.Contains(sent, c => (bool)c["isSpeed"] && (int)c["type"] == 0);
        Assert.Contains(sent, c => !(bool)c["isSpeed"] && (int)c["build"][0]["buildId"] == tree.ID);
        KnapsackManager.Instance.Reward(101, 10);
        KnapsackManager.Instance.Reward(102, 1);
    }

    /// <summary>The countdown shown over a construction (the one tapped: the others are hidden).</summary>
    private static GameObject ShownFlash()
    {
        Transform hud = GameSession.Find(Main + "HudItem").transform;
        for (int i = 0; i < hud.childCount; i++)
        {
            Transform item = hud.GetChild(i).Find("FlashItem");
            if (hud.GetChild(i).name == "Flash" && item != null && item.gameObject.activeInHierarchy)
            {
                return item.gameObject;
            }
        }
        return null;
    }

    [Fact]
    public void AConstructionTappedBeforeItsTimeShowsItsCountdownAndWithoutDiamondsOnlyOffersToBuySome()
    {
        int coins = Num(101), diamonds = Num(102);
        Building b = Place(1, 1000, 2, 2);

        // Tapped before its minute is up (and over 50 ms after placing, which would count as a long
        // press), it shows its countdown; without diamonds the speed-up only offers to buy some.
        GameSession.Run(1);
        KnapsackManager.Instance.Cost(102, diamonds);
        Tap(Middle(b));
        Assert.NotNull(ShownFlash());
        UICamera.Click(ShownFlash());
        Assert.True(GameSession.RunUntil(() => GameSession.Find(GameSession.Anchor + "ResListPanel") != null));
        Assert.Equal("Not enough diamonds", GameSession.Text(GameSession.Anchor + "ResListPanel/Title"));
        GameSession.Click(GameSession.Anchor + "MaskPanel/Mask");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(GameSession.Anchor + "ResListPanel") == null));
        KnapsackManager.Instance.Reward(102, diamonds);
        // A tap elsewhere puts the countdown away.
        Tap(Ground(5, 4));
        Assert.Null(ShownFlash());
        Assert.False(b.data.CreateFlag);
        Assert.DoesNotContain(game_.Sent(21001), c => (int)c["id"] == b.ID && (int)c["operType"] == 4);
        Assert.DoesNotContain(game_.Server.Received(20005), c => (int)c["id"] == b.ID);
        Assert.Equal(coins - 100, Num(101));
        KnapsackManager.Instance.Reward(101, 100);
    }

    [Fact]
    public void AFieldIsSownByDraggingSeedOverItAndReapedWhenRipe()
    {
        const string Tool = Main + "BuildingTools/FarmNewTool/";
        int coins = Num(101), wheat = Num(1001);
        Building field = Place(5, 2000, 4, 5);
        ProductionBuildingData data = (ProductionBuildingData)field.data;
        Assert.Equal(coins - 10, Num(101));

        // A tap offers the seeds it can grow; one dragged over it sows it.
        GameSession.Run(1);
        Tap(Middle(field));
        DragOver(Tool + "DragContainer/ArcGrid", 0, field);
        Assert.Single(data.ProduceQueue);
        Assert.Contains(game_.Sent(21004), c => (int)c["type"] == 1 && (int)c["resProduce"][0]["buildId"] == field.ID);
        // The sown crop grows on the field.
        Assert.NotNull(field.Model.transform.Find("res_1001_0"));

        // A minute later the crop is ripe, and its reap icon dragged over it brings it in.
        Later(61);
        GameSession.Run(1.1f);
        Assert.NotNull(field.Model.transform.Find("res_1001_2"));
        Tap(Middle(field));
        DragOver(Tool + "DragContainer/ArcGrid", 0, field);
        Assert.NotNull(GameSession.Find("/farm_effectRoot/farm_effect"));
        ClockNow();
        Assert.True(GameSession.RunUntil(() => Num(1001) == wheat + 2));
        Assert.Equal(ProductionState.Idle, data.CurrentState);
        Assert.Null(field.Model.transform.Find("res_1001_2"));
        KnapsackManager.Instance.Reward(101, 10);
        KnapsackManager.Instance.Cost(1001, 2);
    }

    [Fact]
    public void AReapTheWarehouseHasNoRoomForIsRefusedAndItsTipLeadsToTheWarehouseUpgrade()
    {
        const string Tool = Main + "BuildingTools/FarmNewTool/";
        const string Tip = GameSession.Anchor + "ResListPanel/";
        Building field = Place(5, 2000, 5, 5);
        GameSession.Run(1);
        Tap(Middle(field));
        DragOver(Tool + "DragContainer/ArcGrid", 0, field);
        Later(61);
        GameSession.Run(1.1f);

        // The crops' warehouse full to the brim: the ripe crop stays in the field.
        int room = WarehouseManager.Instance.GetCurrentCapacity(8000) - WarehouseManager.Instance.GetResCount(8000);
        KnapsackManager.Instance.Reward(1001, room);
        int wheat = Num(1001);
        Tap(Middle(field));
        DragOver(Tool + "DragContainer/ArcGrid", 0, field);
        ClockNow();
        Assert.True(GameSession.RunUntil(() => GameSession.Find(Tip) != null));
        Assert.Equal("Warehouse is full", GameSession.Text(Tip + "Title"));
        Assert.Equal(wheat, Num(1001));
        Assert.Equal(ProductionState.Finish, ((ProductionBuildingData)field.data).CurrentState);
        Assert.DoesNotContain(game_.Sent(21004), c => (int)c["type"] == 2 && (int)c["buildIdList"][0] == field.ID);

        // Its button leads to the warehouse's upgrade.
        GameSession.Click(Tip + "ConfirmBtn");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(GameSession.Anchor + "WarehousePanel/Up") != null));
        GameSession.Run(1.6f);
        GameSession.Click(GameSession.Anchor + "CloseUpMaskPanel/Box");
        Assert.True(GameSession.RunUntil(() => GameSession.Find(GameSession.Anchor + "WarehousePanel") == null));
        KnapsackManager.Instance.Cost(1001, room);
        KnapsackManager.Instance.Reward(101, 10);
    }

    [Fact]
    public void ATreeFeignsDeathAfterItsHarvestsThenHelpIsAskedAndItIsUprootedForItsClearingItem()
    {
        const string Tool = Main + "BuildingTools/TreeTool/";
        int coins = Num(101), diamonds = Num(102), fruit = Num(1002), wheat = Num(1001);
        Building tree = Place(5, 6000, 7, 6);
        TreeBuildingData data = (TreeBuildingData)tree.data;
        GameSession.Run(1);
        // Its two harvests, each bought out of its growing time.
        for (int i = 1; i <= 2; i++)
        {
            Tap(Middle(tree));
            GameSession.Run(1.1f);
            GameSession.Click(Tool + "FieldFlashItem/Info_Diamond");
            Assert.True(GameSession.RunUntil(() => data.Current == Base.TreesState.Reap));
            Tap(Middle(tree));
            DragOver(Tool + "DragContainer/ArcGrid", 0, tree);
            Assert.True(GameSession.RunUntil(() => Num(1002) == fruit + i));
        }
        Assert.Equal(Base.TreesState.FeignDeath, data.Current);

        // Its tool offers the uproot item and help; help is asked for it.
        Tap(Middle(tree));
        Assert.Equal(2, GameSession.Find(Tool + "DragContainer/ArcGrid").transform.childCount);
        DragOver(Tool + "DragContainer/ArcGrid", 1, tree);
        Assert.True(data.IsHelp);
        Assert.Contains(game_.Sent(21019), c => (int)c["buildIdList"][0] == tree.ID);

        // Then only uprooting is offered: a press on it tells of the clearing item, which it takes with the tree.
        Tap(Middle(tree));
        Assert.Equal(1, GameSession.Find(Tool + "DragContainer/ArcGrid").transform.childCount);
        GameObject uproot = GameSession.Find(Tool + "DragContainer/ArcGrid").transform.GetChild(0).GetComponentInChildren<UIDragDropItemListener>().gameObject;
        Input.mousePosition = GameSession.OnScreen(uproot);
        UICamera.PointAt(uproot);
        Input.PressMouse(0);
        GameSession.Run(0.1f);
        Assert.Equal("Wheat", GameSession.Text("/UI Root/Camera/ItemDetail/Title"));
        Input.ReleaseMouse(0);
        GameSession.Run(0.1f);
        Assert.False(GameSession.Shown("/UI Root/Camera/ItemDetail"));
        DragOver(Tool + "DragContainer/ArcGrid", 0, tree);
        Assert.True(GameSession.RunUntil(() => tree.Behavior == null));
        Assert.Null(BuildingManager.Instance.GetBuildingByID(data.Id));
        Assert.Equal(wheat - 1, Num(1001));
        Assert.Single(game_.Server.Received(21017));
        KnapsackManager.Instance.Reward(101, coins - Num(101));
        KnapsackManager.Instance.Reward(102, diamonds - Num(102));
        KnapsackManager.Instance.Reward(1001, 1);
        KnapsackManager.Instance.Cost(1002, 2);
    }
}
