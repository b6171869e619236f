/*
 * Drives the loaded village through its own handlers (taps, button clicks, drags and Lean touch
 * events) and checks the client's GameMaster state against the test server's account. Every test
 * starts with Play.ToVillage, either directly or through OpenFarm, ToVillageAtLevel2 or
 * LevelUpAtTheFarm. The level-2 helper edits the server account and restarts the game so the
 * client loads the change. Most tests first assert the client inventory, which changes at once on
 * the action, and then poll with Play.Until until the server account shows the same result.
 * GameMaster.Instance and Play.Account() are the shared state that every helper and test reads.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Village jobs V8-V17: production, collecting, mayor slot, storage, payment, flowers, levels, HUD, villagers.</summary>
public class ProductionTests
{
    static GameMaster Master { get { return GameMaster.Instance; } }

    /// <summary>
    /// Every window the tests press is reached through this GUIController singleton's frames, so
    /// the same window object can be read before and after a tap.
    /// </summary>
    static Frames Frames { get { return Singleton<GUIController>.Instance.frames; } }

    /// <summary>
    /// One production window serves every building. FocusedBuilding, set by a tap, tells which
    /// building it shows, so its slots and buttons belong to the last building tapped.
    /// </summary>
    static GUIFrameWindowBuildingProduction ProductionWindow { get { return Frames.buildingProductionWindow; } }

    /// <summary>
    /// Returns only the first building with that asset id that BuildingManager finds.
    /// </summary>
    static BuildingController Building(string assetId)
    {
        return Master.BuildingManager.FindFirstBuildingWithAssetID(assetId);
    }

    /// <summary>
    /// Reads the good's entry from the client's loaded balancing, keyed by asset id.
    /// TryStartProduction takes this entry, not the asset id.
    /// </summary>
    static Producable Good(string assetId)
    {
        return Master.Balancing.all_events_and_goods[assetId];
    }

    /// <summary>The loaded village with the farm's production window open, as a tap opens it.</summary>
    static BuildingController OpenFarm()
    {
        Play.ToVillage();
        BuildingController farm = Building("farm");
        // The asserts after the tap make the helper fail early if the tap opened nothing or
        // focused another building, so every caller can treat ProductionWindow as the farm's
        // window.
        farm.Tapped();
        Assert.True(ProductionWindow.IsShown);
        Assert.Same(farm, ProductionWindow.FocusedBuilding);
        return farm;
    }

    /// <summary>The village loaded again with the account at level 2, where the mayor slot shows.</summary>
    static GameServer.Account ToVillageAtLevel2(System.Action<GameServer.Account> arrange = null)
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();
        // arrange runs on the server account before xp and level are written and before the
        // restart, so any buildings or unlock times it sets are part of the village the restart
        // loads.
        if (arrange != null)
            arrange(account);
        // 60 xp lies past level 1's xp sum of 50, the value
        // TheLevelAtLoadIsTheFirstWhoseXpSumIsAboveTheXp checks. The level the client works out at
        // load therefore agrees with lvl 2.
        account["xp"] = 60;
        account["lvl"] = 2;
        // The account is edited only on the server side, so a restart is what makes the client
        // load the new buildings, xp and level.
        Singleton<SceneLoadingManager>.Instance.RestartGame();
        // Play.ToVillage gave the first load, so a count of 2 means the restart's village has
        // finished loading.
        Play.Until(() => GameHost.VillagesLoaded == 2, 30);
        // From level 2 the daily reward comes first.
        Play.Until(() => Frames.dailyRewards.IsShown);
        // Accepting closes the daily reward window, so the caller's next tap or drag reaches the
        // village instead of that window.
        Frames.dailyRewards.acceptButton.onClick.Invoke();
        return account;
    }

    /// <summary>Drags the production window's button of a good onto a slot and drops it there.</summary>
    static void DragGood(string assetId, ProductionSlot slot)
    {
        ProductionGoodButton good = ProductionWindow.GetButtonForProduct(assetId);
        // Only the position is set on the event. It is placed on the slot's transform, which is
        // where the drop is looked for.
        UnityEngine.EventSystems.PointerEventData drag = new UnityEngine.EventSystems.PointerEventData(null);
        drag.position = slot.transform.position;
        // Begin and end come in the same frame with no drag steps between them, so the good is
        // dropped straight on the slot.
        good.OnBeginDrag(drag);
        good.OnEndDrag(drag);
    }

    [Fact]
    public void DroppingAGoodOnTheSlotStartsItsProduction()
    {
        BuildingController farm = OpenFarm();

        DragGood("wheat", ProductionWindow.ProductionSlots[0]);

        // The client starts the production as soon as the good is dropped. The server record is
        // awaited only afterwards, matched by the farm's server id and the asset.
        Assert.Equal("wheat", farm.GetCurrentProduction().Good.asset_id);
        Assert.True(farm.GetCurrentProduction().IsProducing);
        Assert.True(ProductionWindow.ProductionSlots[0].IsOccupied);
        Play.Until(() => Play.Account().Processes.Any(p => p.placed_object_id == farm.ServerData.id && p.asset_id == "wheat"));
    }

    [Fact]
    public void ADragWhileTheGoodSlidesToItsSlotLeavesTheIconInItsPlace()
    {
        OpenFarm();
        ProductionGoodButton wheat = ProductionWindow.GetButtonForProduct("wheat");
        // The icon's GameObject is inactive while no drag runs, so the search includes inactive
        // children.
        ProductionGoodDragger icon = wheat.GetComponentInChildren<ProductionGoodDragger>(true);
        // Its parent is kept to check that a drag cut off mid-slide hands the icon back to the
        // button it came from.
        Transform home = icon.transform.parent;
        // This drop starts the icon's slide toward the slot, and the next drag interrupts that
        // slide.
        DragGood("wheat", ProductionWindow.ProductionSlots[0]);

        // a new drag at once, dropped beside the slots
        UnityEngine.EventSystems.PointerEventData drag = new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(-500, -500) };
        wheat.OnBeginDrag(drag);
        // The drag is held while the slide goes on, to check that ending it does not leave the
        // icon stranded on the way.
        Play.Frames(0.5);
        wheat.OnEndDrag(drag);
        Assert.Same(home, icon.transform.parent);
        // The icon is back under its button and inactive, the same as when no drag runs.
        Assert.False(icon.gameObject.activeSelf);
        // once the slide has ended, a drag takes the icon again
        wheat.OnBeginDrag(drag);
        Assert.True(icon.gameObject.activeSelf);
        wheat.OnEndDrag(drag);
        Assert.Same(home, icon.transform.parent);
    }

    [Fact]
    public void StartingAProductionSpendsItsInputGoods()
    {
        // A mill with server id 8002 is added at grid cell (8, 2) before the restart, so there is
        // a building that makes flour.
        GameServer.Account account = ToVillageAtLevel2(a => a.Buildings.Add(new GameServer.Building { id = 8002, asset_id = "mill", grid_pos_x = 8, grid_pos_z = 2 }));
        Building("mill").Tapped();
        // Read after the restart's load, so the difference checked below comes from the
        // production's spend alone.
        int wheat = Master.Inventory["wheat"];

        DragGood("flour", ProductionWindow.ProductionSlots[0]);

        // flour takes 2 wheat, on the client as on the server
        Assert.Equal(wheat - 2, Master.Inventory["wheat"]);
        // The server's wheat is checked only after the server holds the flour process, which shows
        // the start request has arrived.
        Play.Until(() => account.Processes.Any(p => p.asset_id == "flour"));
        Assert.Equal(wheat - 2, account["wheat"]);
    }

    [Fact]
    public void TappingAFinishedBuildingCollectsItsGoods()
    {
        BuildingController farm = OpenFarm();
        // Starts the wheat directly through the window without a drag, as the later farm tests
        // also do.
        ProductionWindow.TryStartProduction(Good("wheat"));
        GameServer.Account account = Play.Account();
        // Both values are read after the start, so the checks below measure the collect alone.
        int wheat = Master.Inventory["wheat"], xp = Master.Inventory["xp"];
        // The queue empties when the wheat finishes. The farm then holds the finished good until
        // it is tapped.
        Play.Until(() => farm.ProductionQueue.Count == 0, 10);

        // The tap on the finished farm collects.
        farm.Tapped();

        // One wheat brings one xp: wheat + 1 and xp + 1 on the client, then the same on the
        // server.
        Play.Until(() => Master.Inventory["xp"] == xp + 1);
        Assert.Equal(wheat + 1, Master.Inventory["wheat"]);
        Play.Until(() => account.Inventory["wheat"] == wheat + 1 && account.Inventory["xp"] == xp + 1);
        // The collected process is removed from the server's list for this farm.
        Assert.DoesNotContain(account.Processes, p => p.placed_object_id == farm.ServerData.id && p.asset_id == "wheat");
    }

    [Fact]
    public void TheHudFollowsTheInventoryResyncedFromTheServer()
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();
        // Added only on the server, so the client learns of it only through the resync below.
        Play.Server.Add(account, "soft", 250);

        Master.Inventory.ResyncWithServer();

        Play.Until(() => Master.Inventory["soft"] == account["soft"]);
        GUIStatsPanel hud = Object.FindObjectOfType<GUIStatsPanel>();
        // The HUD's text has to match the account's soft formatted with "N0", so the group
        // separators follow the running culture.
        Play.Until(() => hud.SoftCurrencyText.text == account["soft"].ToString("N0"));
    }

    [Fact]
    public void MissingSoftIsBoughtWithHardBeforePaying()
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();
        int soft = Master.Inventory["soft"], hard = Master.Inventory["hard"];
        bool paid = false, sent = false;
        InventoryPayment payment = new InventoryPayment();
        // Asking for 25 more soft than is held leaves the payment exactly 25 short. The comment
        // below works from that shortfall.
        payment.giveRequirements = new List<BalancingRequirement> { new BalancingRequirement { reference = "soft", amount = soft + 25 } };
        payment.positiveAction = () => paid = true;
        payment.serverAction = () => sent = true;

        payment.Execute();
        // Before anything is paid, the shortfall is offered as a purchase in the confirmation
        // dialog.
        Play.Until(() => Frames.confirmationDialoge.IsShown);
        Frames.confirmationDialoge.YesButton.onClick.Invoke();

        // 25 soft short: max(2, ceil(25 / 10)) = 3 hard buy ceil(3 * 10) = 30 soft.
        Play.Until(() => paid);
        Assert.True(sent);
        // The held soft plus the 30 bought, less the soft + 25 paid, leaves 5.
        Assert.Equal(5, Master.Inventory["soft"]);
        Assert.Equal(hard - 3, Master.Inventory["hard"]);
        // Only the hard spend and the bought soft reach the server. The payment itself would go
        // through serverAction, which here only sets sent, so the server keeps soft + 30.
        Assert.Equal(hard - 3, account["hard"]);
        Assert.Equal(soft + 30, account["soft"]);
    }

    [Fact]
    public void MissingHardOffersTheShopAndPaysNothing()
    {
        Play.ToVillage();
        int hard = Master.Inventory["hard"];
        bool paid = false;
        InventoryPayment payment = new InventoryPayment();
        // One hard more than is held, so the shortfall is in hard itself.
        payment.giveRequirements = new List<BalancingRequirement> { new BalancingRequirement { reference = "hard", amount = hard + 1 } };
        payment.positiveAction = () => paid = true;

        payment.Execute();
        Frames.confirmationDialoge.YesButton.onClick.Invoke();

        // Yes leads to the shop instead of a purchase, and positiveAction never runs.
        Play.Until(() => Frames.shopWindow.IsShown);
        Assert.False(paid);
        // Nothing was spent on the client either.
        Assert.Equal(hard, Master.Inventory["hard"]);
    }

    /// <summary>The farm's wheat collected one xp short of level 2, up to the level-up window.</summary>
    static GameServer.Account LevelUpAtTheFarm(System.Action arrange = null)
    {
        BuildingController farm = OpenFarm();
        GameServer.Account account = Play.Account();
        // arrange runs after the farm window opens and before the collect, so any balancing it
        // changes is in force when the level-up is handled.
        if (arrange != null)
            arrange();
        // Both sides get 49 xp, one under level 1's xp sum of 50. The wheat's one xp then reaches
        // that sum on collect.
        account["xp"] = 49;
        Master.Inventory["xp"] = 49;
        ProductionWindow.TryStartProduction(Good("wheat"));
        Play.Until(() => farm.ProductionQueue.Count == 0, 10);

        farm.Tapped();

        // The level-up window shows that the collect crossed the sum.
        Play.Until(() => Frames.levelUpWindow.IsShown);
        return account;
    }

    [Fact]
    public void CollectedXpPastTheLevelSumLevelsUpAndTheWindowGivesTheRewards()
    {
        GameServer.Account account = LevelUpAtTheFarm();
        Assert.Equal(2, Master.LevelManager.CurLvl);
        Assert.Equal(2, Master.Inventory["lvl"]);
        // The server's lvl follows the client's level-up.
        Play.Until(() => account["lvl"] == 2);
        int soft = Master.Inventory["soft"], farmTokens = Master.Inventory["farm_token"];
        // The rewards have not been given before accept. The values read here let the checks
        // measure the window's grant alone.
        Frames.levelUpWindow.acceptButton.onClick.Invoke();
        // The level's rewards are 100 soft and one farm_token. They are checked on the client and
        // then against the server.
        Play.Until(() => Master.Inventory["soft"] == soft + 100);
        Assert.Equal(farmTokens + 1, Master.Inventory["farm_token"]);
        Assert.Equal(account["soft"], Master.Inventory["soft"]);
        Assert.Equal(account["farm_token"], Master.Inventory["farm_token"]);
    }

    [Fact]
    public void ALevelWithoutItemRewardsClosesItsWindowAndGivesItsTokens()
    {
        LevelUpAtTheFarm(() =>
        {
            // The item reward is removed from level 2's earn on both sides: in the server's
            // balancing JSON, under its lock, and in the client's loaded balancing. Both then
            // agree that there is no item.
            lock (Play.Server.Lock) ((Newtonsoft.Json.Linq.JObject)Play.Server.Balancing["levels"]["2"]["earn"]).Remove("item");
            Master.Balancing.levels["2"].earn.item = null;
        });
        int farmTokens = Master.Inventory["farm_token"];
        Frames.levelUpWindow.acceptButton.onClick.Invoke();
        // With no item to show, accept closes the window at once and still grants the token.
        Assert.False(Frames.levelUpWindow.IsShown);
        Assert.Equal(farmTokens + 1, Master.Inventory["farm_token"]);
    }

    [Fact]
    public void SalvagingStoredGoodsFromTheStorageWindowPaysSoft()
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();
        int soft = Master.Inventory["soft"];
        // a picked flower is held too
        lock (Play.Server.Lock) Play.Server.Add(account, "flower", 1);
        // The flower is set on the client as well, so both sides hold it without a resync.
        Master.Inventory["flower"] = 1;
        Building("storage").Tapped();
        Assert.True(Frames.storageWindow.IsShown);
        // The capacity text is the stored count over the capacity inventory value.
        Assert.Equal(Master.Inventory.StorageCount + "/" + Master.Inventory["capacity"], Frames.storageWindow.CapacityText.text);

        Frames.storageWindow.SalvageButton.onClick.Invoke();
        GUIFrameWindowSelectGoods salvage = Frames.selectItemsWindow;
        Assert.True(salvage.IsShown);
        // The salvage list includes the flower just added.
        Assert.Contains(salvage.ItemsContent.GetComponentsInChildren<StorageGood>(), g => g.GoodData.asset_id == "flower");
        StorageGood flour = salvage.ItemsContent.GetComponentsInChildren<StorageGood>().First(g => g.GoodData.asset_id == "flour");
        flour.buttonComponent.onClick.Invoke();
        // The selector starts at one and the plus makes it two, which is all the flour held, as
        // the zero-flour check below shows.
        salvage.goodAmountSelector.PlusButton.onClick.Invoke();
        salvage.goodAmountSelector.acceptButton.onClick.Invoke();

        // flour costs 1 hard for its time plus 2 wheat at 1 hard: 2 x ceil(3 x 10 x 0.5) = 30 soft.
        Assert.Equal(0, Master.Inventory["flour"]);
        // The client spends the flour at once, but the soft arrives later, so it is awaited.
        Play.Until(() => Master.Inventory["soft"] == soft + 30);
        Play.Until(() => account["flour"] == 0);
        Assert.Equal(soft + 30, account["soft"]);
    }

    [Fact]
    public void TappingAFlowerPicksItAndItGrowsAgain()
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();
        FlowerController flower = Master.FlowerManager.flowers[0];
        Vector3 position = flower.transform.position;

        // A tap down and up at the flower's own position, with no move between them, picks it.
        flower.HoldDownHandler.OnTap(position);
        flower.HoldDownHandler.OnTapUp(position);

        // The picked flower is hidden at once, and the inventory count follows.
        Assert.False(flower.gameObject.activeSelf);
        Play.Until(() => Master.Inventory["flower"] == 1);
        Assert.Equal(1, account["flower"]);
        // Waiting until it is active again shows that it grows back while the game runs.
        Play.Until(() => flower.gameObject.activeSelf);
    }

    [Fact]
    public void BoostingAProductionPaysHardAndCollectsAtOnce()
    {
        BuildingController farm = OpenFarm();
        GameServer.Account account = Play.Account();
        ProductionWindow.TryStartProduction(Good("wheat"));
        int wheat = Master.Inventory["wheat"], hard = Master.Inventory["hard"];
        // The cost is read before the boost, while the production is still running.
        int cost = farm.GetCurrentProduction().BoostCost;

        // Pressed twice. The checks below find one boost paid, so the pair acts as one confirmed
        // boost.
        ProductionWindow.BoostProductionButton.ButtonComponent.onClick.Invoke();
        ProductionWindow.BoostProductionButton.ButtonComponent.onClick.Invoke();

        // The boost ends the production and collects it in the same step, leaving the queue empty
        // and the window closed.
        Assert.Empty(farm.ProductionQueue);
        Assert.Equal(hard - cost, Master.Inventory["hard"]);
        Assert.Equal(wheat + 1, Master.Inventory["wheat"]);
        Assert.False(ProductionWindow.IsShown);
        // The server's wheat is awaited, and its hard is then checked against the same cost.
        Play.Until(() => account["wheat"] == wheat + 1);
        Assert.Equal(hard - cost, account["hard"]);
    }

    [Fact]
    public void TheMayorSlotUnlocksProducesAndIsCollectedByATap()
    {
        GameServer.Account account = ToVillageAtLevel2();
        BuildingController farm = Building("farm");
        // The slot belongs to the production window and is read before the tap that shows it for
        // the farm.
        AutomatedProduction.MayorSlot mayorSlot = ProductionWindow.MayorSlot;
        farm.Tapped();
        // At level 2 the mayor slot shows in the farm's window.
        Assert.True(mayorSlot.IsOpen);
        // A short run of frames lets the window finish showing before its buttons are pressed.
        Play.Frames(0.1);

        // The slot button asks to buy the unlock, and Yes confirms it.
        mayorSlot.MayorSlotButton.onClick.Invoke();
        Frames.confirmationDialoge.YesButton.onClick.Invoke();
        // The unlock counts as bought once its end time lies in the future, first in the client's
        // server data and then on the account.
        Play.Until(() => mayorSlot.serverUnlocksData.automated_production > System.DateTime.UtcNow);
        Assert.True(account.AutomatedUnlock > System.DateTime.UtcNow);
        Play.Frames(0.1);
        // The wheat goes onto the mayor slot's own production slot, not onto the window's regular
        // ones.
        DragGood("wheat", mayorSlot.productionSlot);
        Play.Until(() => account.AutomatedProcess != null && account.AutomatedProcess.asset_id == "wheat");
        int wheat = Master.Inventory["wheat"];
        Assert.True(mayorSlot.IsCurrentProductionOnBuilding(farm));
        // The wheat runs on the farm until it ends, and only then does the tap collect it.
        Play.Until(() => !mayorSlot.IsCurrentProductionOnBuilding(farm), 10);

        farm.Tapped();

        Assert.Equal(wheat + 1, Master.Inventory["wheat"]);
        // The server clears the automated process when it is collected.
        Play.Until(() => account.AutomatedProcess == null);
        Assert.Equal(wheat + 1, account["wheat"]);
    }

    /// <summary>The village loaded again at level 2 with the mayor slot's wheat on the farm ended before the load.</summary>
    static GameServer.Account ToVillageWithEndedMayorWheat()
    {
        return ToVillageAtLevel2(a =>
        {
            // A day-long unlock keeps the slot open for the whole test.
            a.AutomatedUnlock = System.DateTime.UtcNow.AddDays(1);
            // The process belongs to the farm by its server id and ended ten seconds ago, so it is
            // already finished when the village loads.
            a.AutomatedProcess = new GameServer.Process { id = 90003, placed_object_id = a.Buildings.First(b => b.asset_id == "farm").id, slot_id = 1, asset_id = "wheat", production_ending_at = System.DateTime.UtcNow.AddSeconds(-10) };
        });
    }

    [Fact]
    public void AMayorWheatEndedBeforeTheLoadIsCollectedByATapAndTheNextLoadsFinish()
    {
        GameServer.Account account = ToVillageWithEndedMayorWheat();
        int wheat = Master.Inventory["wheat"];
        // The tap collects the wheat that ended before the load.
        Building("farm").Tapped();
        Play.Until(() => account.AutomatedProcess == null);
        Assert.Equal(wheat + 1, Master.Inventory["wheat"]);

        // Visiting another account's village and then pressing Home gives two more loads, counted
        // 3 and 4.
        Master.GameStateManager.VisitPlayer(Play.Server.Accounts.Values.First(a => a.Username == "Anna").Id);
        Play.Until(() => GameHost.VillagesLoaded == 3, 30);
        Assert.True(GameHost.Press("HomeButton"));
        Play.Until(() => GameHost.VillagesLoaded == 4, 30);
        Play.Frames(0.1);
        // Input works again after the trip home.
        Assert.True(Master.InputManager.enabled);
    }

    [Fact]
    public void AnUnboostedMayorCollectThatFailsGivesNoHard()
    {
        ToVillageWithEndedMayorWheat();
        int hard = Master.Inventory["hard"];
        // With the server unavailable, the collect request fails.
        Play.Server.Unavailable = true;

        Building("farm").Tapped();

        // Half a second of frames gives the failed reply time to be handled before hard is
        // compared.
        Play.Frames(0.5);
        Assert.Equal(hard, Master.Inventory["hard"]);
    }

    [Fact]
    public void AServerInventoryAboveTheCapacityIsKeptAndStillSpent()
    {
        GameServer.Account account = ToVillageAtLevel2(a => a.Buildings.Add(new GameServer.Building { id = 8002, asset_id = "mill", grid_pos_x = 8, grid_pos_z = 2 }));
        // capacity 200 comes before wheat
        account["wheat"] = 250;
        Master.Inventory.ResyncWithServer();
        // Frames run so the resync's reply is applied before the check.
        Play.Frames(0.5);
        // The 250 is kept even though it lies above the capacity of 200.
        Assert.Equal(250, Master.Inventory["wheat"]);

        Building("mill").Tapped();
        DragGood("flour", ProductionWindow.ProductionSlots[0]);

        // 250 less the 2 wheat that flour takes gives 248, and no capacity dialog appears.
        Assert.Equal(248, Master.Inventory["wheat"]);
        Assert.False(Frames.confirmationDialoge.IsShown);
    }

    [Fact]
    public void OnlyTheHeadOfTheQueueRunsAndTheSlotsBoundIt()
    {
        BuildingController farm = OpenFarm();

        Assert.True(ProductionWindow.TryStartProduction(Good("wheat")));
        Assert.True(ProductionWindow.TryStartProduction(Good("wheat")));
        // A third wheat is refused, which the locked third slot below explains.
        Assert.False(ProductionWindow.TryStartProduction(Good("wheat")));

        // A level-1 farm has 2 slots: the third slot is locked and the queue holds two.
        Assert.True(ProductionWindow.ProductionSlots[2].IsLocked);
        ProductionProcess first = farm.ProductionQueue.ElementAt(0), second = farm.ProductionQueue.ElementAt(1);
        Assert.True(first.IsProducing);
        // Only the head produces, and the second waits in its slot.
        Assert.False(second.IsProducing);
        Play.Until(() => farm.ProductionQueue.Count == 1, 10);
        // When the first ends, the second becomes the current production and starts.
        Assert.Same(second, farm.GetCurrentProduction());
        Assert.True(second.IsProducing);
        // It has 4 to 5 seconds left right after becoming the head, so its time is counted from
        // then, not from when it was queued.
        Assert.InRange(second.GetTimeLeft().TotalSeconds, 4, 5);
        // The server holds both of the farm's wheat processes.
        Assert.Equal(2, Play.Account().Processes.Count(p => p.placed_object_id == farm.ServerData.id && p.asset_id == "wheat"));
    }

    [Fact]
    public void ACollectThatDoesNotFitIsRefusedWhole()
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();
        BuildingController farm = Building("farm");
        // Two wheat processes, ids 90001 and 90002, are placed on the farm with end times ten
        // seconds in the past.
        foreach (int id in new[] { 90001, 90002 })
        {
            account.Processes.Add(new GameServer.Process { id = id, placed_object_id = farm.ServerData.id, asset_id = "wheat", production_ending_at = System.DateTime.UtcNow.AddSeconds(-10) });
        }
        // The farm loads them from the server, and they show as two collectables over it.
        farm.FetchProcessesFromServer();
        Play.Until(() => farm.CollectableAnchor.GetComponentsInChildren<Collectable>().Length == 2);
        int wheat = Master.Inventory["wheat"];
        // There is room for one more good, but two are waiting, so the collect does not fit.
        Master.Inventory["capacity"] = Master.Inventory.StorageCount + 1;

        farm.Tapped();

        // The dialog comes instead of the collect, and no wheat is added on the client.
        Play.Until(() => Frames.confirmationDialoge.IsShown);
        Assert.Equal(wheat, Master.Inventory["wheat"]);
        Play.Frames(0.5);
        Assert.Equal(wheat, account["wheat"]);
        // Both processes stay on the server.
        Assert.Equal(2, account.Processes.Count(p => p.placed_object_id == farm.ServerData.id && p.asset_id == "wheat"));
    }

    [Fact]
    public void AResidencePaysItsIdleEarningsAndStartsIdlingAgain()
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();
        BuildingController residence = Building("residence");
        // The residence has exactly one idle process, and its end is moved one second into the
        // past.
        account.Processes.Single(p => p.placed_object_id == residence.ServerData.id && p.asset_id == "idle").production_ending_at = System.DateTime.UtcNow.AddSeconds(-1);
        residence.FetchProcessesFromServer();
        // After the fetch the queue is empty, because the idle has ended.
        Play.Until(() => residence.ProductionQueue.Count == 0);
        int soft = Master.Inventory["soft"];

        residence.Tapped();

        // The residence's idle EARN: 10 soft; the server starts a new idle, which the residence fetches.
        Play.Until(() => Master.Inventory["soft"] == soft + 10);
        Assert.Equal(soft + 10, account["soft"]);
        Play.Until(() => residence.GetCurrentProduction() != null && residence.GetCurrentProduction().Good.asset_id == "idle");
    }

    [Fact]
    public void TheMayorSlotsBoostShowsOnceTheServerStartedTheProductionAndEndsIt()
    {
        // Only the unlock is set, and no production is running yet.
        GameServer.Account account = ToVillageAtLevel2(a => a.AutomatedUnlock = System.DateTime.UtcNow.AddDays(1));
        AutomatedProduction.MayorSlot mayorSlot = ProductionWindow.MayorSlot;
        Building("farm").Tapped();
        Play.Frames(0.1);
        // The server's values are the baseline, since the boost's result is checked there.
        int hard = account["hard"];
        int wheat = account["wheat"];
        DragGood("wheat", mayorSlot.productionSlot);

        // pressed twice as soon as it shows (the window has a boost button of the same name)
        Play.Until(() => mayorSlot.BoostProductionButton.gameObject.activeInHierarchy);
        mayorSlot.BoostProductionButton.ButtonComponent.onClick.Invoke();
        mayorSlot.BoostProductionButton.ButtonComponent.onClick.Invoke();

        Play.Until(() => account.AutomatedProcess == null);
        Assert.True(account["hard"] < hard);
        Assert.Equal(wheat + 1, account["wheat"]);
        // The client then agrees with the server.
        Play.Until(() => Master.Inventory["hard"] == account["hard"] && Master.Inventory["wheat"] == wheat + 1);
    }

    [Fact]
    public void AMayorSlotUnlockExpiresAndARenewalCostsHardByLevel()
    {
        // The unlock ends five seconds after the setup, while the window is open.
        GameServer.Account account = ToVillageAtLevel2(a => a.AutomatedUnlock = System.DateTime.UtcNow.AddSeconds(5));
        AutomatedProduction.MayorSlot mayorSlot = ProductionWindow.MayorSlot;
        Building("farm").Tapped();
        Play.Frames(0.1);
        // While the slot is unlocked, the hard price panel is hidden.
        Assert.False(mayorSlot.HardCurrencyPanel.activeSelf);

        // The panel shows once the unlock has ended.
        Play.Until(() => mayorSlot.HardCurrencyPanel.activeSelf, 8);
        // ceil(10 x (1 + 0.1 x level 2)) = 12 hard, as the unlock was bought before.
        Assert.Equal("12", mayorSlot.HardCurrencyText.text);
        int hard = Master.Inventory["hard"];
        mayorSlot.MayorSlotButton.onClick.Invoke();
        Frames.confirmationDialoge.YesButton.onClick.Invoke();

        // The client pays at once, and the server's later reply extends the unlock past an hour.
        Assert.Equal(hard - 12, Master.Inventory["hard"]);
        Play.Until(() => account.AutomatedUnlock > System.DateTime.UtcNow.AddHours(1));
        Assert.Equal(hard - 12, account["hard"]);
    }

    [Fact]
    public void VillagersFromTheTokensGreetWhenTappedAndWalkOn()
    {
        Play.ToVillage();
        string greeted = null;
        // Messenger broadcasts the greet by the villager's sex, and each listener records which
        // one came.
        Messenger.AddListener("villagerGreetMale", () => greeted = "male");
        Messenger.AddListener("villagerGreetFemale", () => greeted = "female");

        // villager_token / visible_villager_ratio: 4 / 2.
        List<VillagerController> villagers = Master.VillagerManager.villagers;
        Assert.Equal(2, villagers.Count);
        VillagerController villager = villagers[0];
        Vector3 position = villager.transform.position;
        // The tap goes through Lean touch in the same way as a real finger.
        TapVillager(villager);

        // The greet starts within the tap call itself.
        Assert.Equal(VillagerController.State.GREET, villager.currentState);
        Play.Until(() => greeted != null);
        Assert.Equal(villager.isMale ? "male" : "female", greeted);
        // After the greet it walks on to a building (or idles first when already there).
        Play.Until(() => Vector3.Distance(position, villager.transform.position) > 0.5f, 20);
    }

    static void TapVillager(VillagerController villager)
    {
        // The collider's bounds center is projected to screen coordinates with the game camera, so
        // the finger lands on the villager.
        Vector3 screen = CachedSingleton<CameraController>.Instance.cam.WorldToScreenPoint(villager.GetComponent<Collider>().bounds.center);
        Lean.LeanFinger finger = new Lean.LeanFinger(0, new Vector2(screen.x, screen.y));
        // A finger down and up with no movement between them makes a tap.
        Lean.LeanTouch.RaiseFingerDown(finger);
        Lean.LeanTouch.RaiseFingerUp(finger);
    }

    [Fact]
    public void EachGreetLastsItsTimeWhenTheWalksAfterItEndAtOnce()
    {
        Play.ToVillage();
        VillagerController villager = Master.VillagerManager.villagers[0];
        // the villager stands where it walks to, so each walk ends at once and it idles
        villager.GetComponent<UnityEngine.AI.NavMeshAgent>().stoppingDistance = 1000;
        // Six greets in a row check that each one lasts its full time, not only the first.
        for (int i = 0; i < 6; i++)
        {
            TapVillager(villager);
            Assert.Equal(VillagerController.State.GREET, villager.currentState);
            float start = Time.time;
            Play.Until(() => villager.currentState != VillagerController.State.GREET);
            // At least 2.5 seconds pass for each greet, even though the walk after it ends at
            // once.
            Assert.True(Time.time - start >= 2.5f, "greet cut short");
            // The villager then idles, because the walk ended at once.
            Assert.Equal(VillagerController.State.IDLE, villager.currentState);
        }
    }

    [Fact]
    public void DecalsUnderABuildingAreHidden()
    {
        Play.ToVillage();

        // Sorted by z, so the decal under the farm comes first.
        DecalController[] decals = Object.FindObjectsOfType<DecalController>().OrderBy(d => d.transform.position.z).ToArray();
        // The first lies under the farm, the second on open ground.
        Assert.False(decals[0].IsVisible);
        // Both its visibility flag and its renderer are off.
        Assert.False(decals[0].meshRenderer.enabled);
        Assert.True(decals[1].IsVisible);
    }

    [Fact]
    public void TheLevelAtLoadIsTheFirstWhoseXpSumIsAboveTheXp()
    {
        Play.ToVillage();
        // At load with the initial xp, the level is 1 and the next sum is 50.
        Assert.Equal(1, Master.LevelManager.CurLvl);
        Assert.Equal(50, Master.LevelManager.XPSumOfNextLvl);
        GameServer.Account account = Play.Account();
        // Written only on the server, so the restart is what loads them.
        account["xp"] = 1000;
        account["lvl"] = 5;

        Singleton<SceneLoadingManager>.Instance.RestartGame();

        // 1000 reaches the last xp_sum (level 5's): the top level, with no next level to reach.
        Play.Until(() => GameHost.VillagesLoaded == 2, 30);
        // A level of 6 with lvl 5 written shows that the level is worked out from xp at load, not
        // read from lvl.
        Assert.Equal(6, Master.LevelManager.CurLvl);
        Assert.Equal(-1, Master.LevelManager.XPSumOfNextLvl);
        Assert.Equal(6, Master.Inventory["lvl"]);
    }
}
