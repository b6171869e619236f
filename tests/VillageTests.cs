/*
 * Simulates the player's touch input in the loaded village, with Lean Touch fingers on buildings,
 * pointer events on build menu items and named button presses, then checks the grid, the inventory
 * and the test server's account. FreeSpotOn picks screen points whose rays hit only the target
 * building, which Tap, LongPress and SlidingTap rely on. LiftFromBuildMenu starts a construction
 * and returns the finger's position, which DragTo continues from to the drop; Build chains the two
 * and waits for the server id, so later steps can match the building on the server. Server-side
 * changes arrive after the client's and are awaited with Play.Until.
 */
using System.Linq;
using Lean;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>The village jobs V1-V7: the player's presses, drags and taps in the loaded village, checked in the game and on the server.</summary>
public class VillageTests
{
    static Frames Frames { get { return Singleton<GUIController>.Instance.frames; } }

    static ConstructionManager Construction { get { return GameMaster.Instance.ConstructionManager; } }

    static Vector2 ScreenOf(Vector3 world)
    {
        Vector3 s = CachedSingleton<CameraController>.Instance.cam.WorldToScreenPoint(world);
        // The depth in z is dropped, leaving the pixel position.
        return new Vector2(s.x, s.y);
    }

    // A ground point a little inside the tile's corner, so that the drop has to snap.
    static Vector2 ScreenOf(GridDimension tile)
    {
        return ScreenOf(tile.Position3D() + new Vector3(0.3f, 0, 0.2f));
    }

    // A point on the building's top that no villager, flower or other building covers, as the player would pick;
    // also the points a slide pixels above and below it.
    static Vector2 FreeSpotOn(BuildingController building, float slide = 0)
    {
        Bounds box = building.GetComponent<BoxCollider>().bounds;
        // The offset factor 0.9 − f grows from 0.4 toward about 0.8 of the half-extents, so points
        // near the middle are tried before points near the edges.
        for (float f = 0.5f; f > 0; f -= 0.1f)
        {
            // The zero offset is the middle of the top face; the others head toward its four
            // corners along the diagonals.
            foreach (Vector3 corner in new[] { Vector3.zero, new Vector3(-1, 0, -1), new Vector3(1, 0, 1), new Vector3(-1, 0, 1), new Vector3(1, 0, -1) })
            {
                // Adding extents.y lifts the point from the box centre to its top face; e.g. with
                // f = 0.5 and corner (1, 0, 1) the point sits 0.4 of the half-widths toward that
                // corner.
                Vector2 spot = ScreenOf(box.center + Vector3.Scale(box.extents, corner) * (0.9f - f) + Vector3.up * box.extents.y);
                // With slide 0 the three offsets are one point; with slide 26 the spot and the
                // points 26 pixels below and above it must all hit only this building.
                if (new[] { -slide, 0, slide }.All(dy => OnlyOn(building, spot + new Vector2(0, dy))))
                {
                    return spot;
                }
            }
        }
        // No candidate was free, so the test stops here with the building's name.
        Assert.Fail("no free spot on " + building.name);
        return Vector2.zero;
    }

    static bool OnlyOn(BuildingController building, Vector2 point)
    {
        Ray ray = CachedSingleton<CameraController>.Instance.cam.ScreenPointToRay(point);
        // Only colliders on the Tapable layer within 100 units count.
        RaycastHit[] hits = Physics.RaycastAll(ray, 100f, 1 << LayerMask.NameToLayer("Tapable"));
        // True only if something was hit and every hit is this building's own object; an empty ray
        // or any other collider on the way makes it false.
        return hits.Length > 0 && hits.All(hit => hit.collider.gameObject == building.gameObject);
    }

    /// <summary>The player's finger goes down on the building and up again.</summary>
    static void Tap(BuildingController building)
    {
        // Down and up at one point with no drag between, so the gesture stays a tap.
        LeanFinger finger = new LeanFinger(0, FreeSpotOn(building));
        LeanTouch.RaiseFingerDown(finger);
        LeanTouch.RaiseFingerUp(finger);
    }

    /// <summary>The finger, held on the ghost, drags it over the village to the tile and lets go.</summary>
    static void DragTo(Vector2 from, GridDimension tile)
    {
        LeanFinger finger = new LeanFinger(0, from);
        // Two drag steps, halfway and then onto the tile's screen point, before the lift; no down
        // event is sent, as the finger is taken to be holding the ghost already.
        LeanTouch.RaiseFingerDrag(finger, (from + ScreenOf(tile)) * 0.5f);
        LeanTouch.RaiseFingerDrag(finger, ScreenOf(tile));
        LeanTouch.RaiseFingerUp(finger);
    }

    /// <summary>Opens the build menu on the category's tab and lifts the item above the panel, which starts the construction.</summary>
    static Vector2 LiftFromBuildMenu(string assetId, GlobalNames.Buildings.Category category)
    {
        Assert.True(GameHost.Press("buildMenuButton"));
        Frames.buildMenuDrawer._categoryTabs[category].ToggleComponent.isOn = true;
        BuildMenuItemButton item = Frames.buildMenuDrawer.GetItemInCurrentCategory(assetId).itemButton;
        // The drag starts on the item at (300, 100) and moves up to (300, 700), above the panel.
        PointerEventData drag = new PointerEventData(EventSystem.current) { position = new Vector2(300, 100) };
        item.OnBeginDrag(drag);
        drag.position = new Vector2(300, 700);
        item.OnDrag(drag);
        item.OnDrag(drag);
        // Lifting the item that far has to start the construction; the returned (300, 700) is
        // where DragTo picks the finger up.
        Assert.True(Construction.IsConstructing);
        return drag.position;
    }

    static BuildingController Build(string assetId, GlobalNames.Buildings.Category category, GridDimension tile)
    {
        DragTo(LiftFromBuildMenu(assetId, category), tile);
        // The newest building of that asset is taken to be the last one the manager finds.
        BuildingController building = GameMaster.Instance.BuildingManager.FindBuildingsWithAssetID(assetId).LastOrDefault();
        Assert.NotNull(building);
        // Until the server answers the id reads 0, and server-side lookups by it would find
        // nothing.
        Play.Until(() => building.ServerData.id != 0);
        return building;
    }

    /// <summary>The finger is held on the building until the hold counts, then lifted.</summary>
    static void LongPress(BuildingController building)
    {
        LeanFinger finger = new LeanFinger(0, FreeSpotOn(building));
        LeanTouch.RaiseFingerDown(finger);
        // Half a second of hold counts as a long press in these tests.
        Play.Frames(0.5);
        LeanTouch.RaiseFingerUp(finger);
    }

    static BuildingController First(string assetId)
    {
        return GameMaster.Instance.BuildingManager.FindFirstBuildingWithAssetID(assetId);
    }

    /// <summary>Sets the account's inventory on the server and has the game resync it.</summary>
    static void ServerInventory(string key, int amount)
    {
        // The value changes on the server only, so a resync is asked for and its arrival awaited.
        Play.Account()[key] = amount;
        GameMaster.Instance.Inventory.ResyncWithServer();
        Play.Until(() => GameMaster.Instance.Inventory[key] == amount);
    }

    static int Soft { get { return GameMaster.Instance.Inventory["soft"]; } }

    // V1
    [Fact]
    public void BuildMenuListsWhatMayBeBuiltWithCounters()
    {
        Play.ToVillage();
        Assert.True(GameHost.Press("buildMenuButton"));
        GUIFrameDrawerBuildMenu menu = Frames.buildMenuDrawer;
        Assert.True(menu.IsShown);
        // farm, mill, dairy; the bakery needs level 2
        Assert.Equal(new[] { "farm", "mill", "dairy" }, menu._buildingButtonsForCurrentCategory.Keys.ToArray());
        BuildMenuItem farm = menu.GetItemInCurrentCategory("farm");
        Assert.Equal("50", farm.cost.text);
        // The counter reads placed over allowed: one farm of three.
        Assert.Equal("1/3", farm.placedAmount.text);

        // holding an item describes the building
        GUIHoldDownHandler hold = farm.GetComponentInChildren<GUIHoldDownHandler>();
        hold.OnPointerDown(new PointerEventData(EventSystem.current));
        Play.Frames(0.5);
        Assert.True(menu.description.IsShown);
        Assert.Equal("1/3", menu.description.amountText.text);
        hold.OnPointerUp(new PointerEventData(EventSystem.current));
        Assert.False(menu.description.IsShown);
        // a short press, then a new one: the hold counts from the new press
        hold.OnPointerDown(new PointerEventData(EventSystem.current));
        hold.OnPointerUp(new PointerEventData(EventSystem.current));
        Play.Frames(0.25);
        // Only 0.1 after the new press the description is still hidden; Until then waits for the
        // hold to complete from that press.
        hold.OnPointerDown(new PointerEventData(EventSystem.current));
        Play.Frames(0.1);
        Assert.False(menu.description.IsShown);
        Play.Until(() => menu.description.IsShown);
        hold.OnPointerUp(new PointerEventData(EventSystem.current));

        menu._categoryTabs[GlobalNames.Buildings.Category.deco_buildings].ToggleComponent.isOn = true;
        // The deco tab holds three items, and the bench shows no placed counter.
        Assert.Equal(3, menu.currentItemCount);
        Assert.False(menu.GetItemInCurrentCategory("bench").placedAmount.enabled);
    }

    // V2
    [Fact]
    public void DraggingAFountainFromTheMenuPlacesItPaidOnTheGrid()
    {
        Play.ToVillage();
        int soft = Soft;
        GridDimension tile = new GridDimension(2, 8);

        // Build lifts the fountain from the deco tab, drops it on tile 2, 8 and waits for its
        // server id.
        BuildingController fountain = Build("fountain", GlobalNames.Buildings.Category.deco_buildings, tile);

        Assert.Equal(tile.Position3D(), fountain.transform.position);
        Assert.True(fountain.IsUnderConstruction);
        // Tile 3, 9 is marked occupied too, so the fountain covers more than its origin tile.
        Assert.True(GameMaster.Instance.Grid.GetTileForPos(3, 9).occupied);
        // Placing costs 40 soft, taken on both client and server.
        Assert.Equal(soft - 40, Soft);
        Assert.Equal(999, GameMaster.Instance.Inventory["fountain_token"]);
        Assert.False(Construction.IsConstructing);
        // The server's record is found by the id the client received, and its grid position
        // matches the drop tile.
        GameServer.Building onServer = Play.Account().Buildings.Single(b => b.id == fountain.ServerData.id);
        Assert.Equal("fountain", onServer.asset_id);
        Assert.Equal(2, onServer.grid_pos_x);
        Assert.Equal(8, onServer.grid_pos_z);
        Assert.Equal(soft - 40, Play.Account()["soft"]);
    }

    [Fact]
    public void TheGhostStartsUnderTheLiftedItemAndTheGridsLastTilesTakeIt()
    {
        Play.ToVillage();
        Vector2 finger = LiftFromBuildMenu("fountain", GlobalNames.Buildings.Category.deco_buildings);
        // the lifted item kept its distance to the finger, which pressed it at 300, 100
        Vector2 rest = Frames.buildMenuDrawer.GetItemInCurrentCategory("fountain").itemButton.transform.position;
        BuildingController ghost = Object.FindObjectsOfType<BuildingController>().Single(b => b.BalancingData.Asset_id == "fountain");
        // Worked case: if the item rests at R, pressed at (300, 100) and now at (300, 700), the
        // ghost must sit at R + (0, 600) on screen, within one pixel.
        Assert.True(Vector2.Distance(rest + finger - new Vector2(300, 100), ScreenOf(ghost.transform.position)) < 1);

        DragTo(finger, new GridDimension(10, 10));
        // Dropped on tile 10, 10, the fountain also takes 11, 11.
        Assert.Equal(new GridDimension(10, 10).Position3D(), First("fountain").transform.position);
        Assert.True(GameMaster.Instance.Grid.GetTileForPos(11, 11).occupied);
    }

    [Fact]
    public void ADropOnOccupiedTilesIsRefusedAndTheMenuReopens()
    {
        Play.ToVillage();
        int soft = Soft;
        int buildings = Play.Account().Buildings.Count;

        // Tile -1, -1 is already taken, so the drop is refused.
        DragTo(LiftFromBuildMenu("fountain", GlobalNames.Buildings.Category.deco_buildings), new GridDimension(-1, -1));
        // A short wait lets the refusal finish before the checks.
        Play.Frames(0.3);

        Assert.False(Construction.IsConstructing);
        Assert.True(Frames.buildMenuDrawer.IsShown);
        // No fountain is left in the manager or anywhere in the scene, so the ghost is gone, and
        // neither soft nor a server building was spent.
        Assert.Empty(GameMaster.Instance.BuildingManager.FindBuildingsWithAssetID("fountain"));
        Assert.DoesNotContain(Object.FindObjectsOfType<BuildingController>(), b => b.BalancingData.Asset_id == "fountain");
        Assert.Equal(soft, Soft);
        Assert.Equal(buildings, Play.Account().Buildings.Count);
    }

    // V7
    [Fact]
    public void TappingTheFarmOpensItsProductionWindow()
    {
        Play.ToVillage();
        BuildingController farm = First("farm");

        Tap(farm);

        Assert.True(Frames.buildingProductionWindow.IsShown);
        // Same checks the window is focused on this very controller object.
        Assert.Same(farm, Frames.buildingProductionWindow.FocusedBuilding);
    }

    /// <summary>The finger goes down on the building, slides a little over it and is lifted.</summary>
    static void SlidingTap(BuildingController building)
    {
        // The spot's points 26 pixels below and above also hit only the building; the finger
        // slides from below, through the spot, to above, 52 pixels in all.
        Vector2 spot = FreeSpotOn(building, 26);
        LeanFinger finger = new LeanFinger(0, spot - new Vector2(0, 26));
        LeanTouch.RaiseFingerDown(finger);
        LeanTouch.RaiseFingerDrag(finger, spot);
        LeanTouch.RaiseFingerDrag(finger, spot + new Vector2(0, 26));
        LeanTouch.RaiseFingerUp(finger);
    }

    [Fact]
    public void ASlidingTapStillOpensTheTownHallAfterAPanOnOpenGround()
    {
        Play.ToVillage();
        SlidingTap(First("town_hall"));
        Assert.True(Frames.townhallWindow.IsShown);
        // The window is closed and a second passes before the pan.
        Assert.True(GameHost.Press("backgroundCloseButton"));
        Play.Frames(1);

        // A pan on open ground from (40, 40) up to (40, 160); the sliding tap after it must still
        // open the town hall.
        LeanFinger pan = new LeanFinger(0, new Vector2(40, 40));
        LeanTouch.RaiseFingerDown(pan);
        LeanTouch.RaiseFingerDrag(pan, new Vector2(40, 100));
        LeanTouch.RaiseFingerDrag(pan, new Vector2(40, 160));
        LeanTouch.RaiseFingerUp(pan);

        SlidingTap(First("town_hall"));
        Assert.True(Frames.townhallWindow.IsShown);
    }

    // V3
    [Fact]
    public void MovingTheFarmFromItsContextMenuMovesItOnGridAndServer()
    {
        Play.ToVillage();
        BuildingController farm = First("farm");
        // The long press opens the context menu, whose move button starts the move.
        LongPress(farm);
        Assert.True(Frames.buildingContextMenu.IsShown);

        Assert.True(GameHost.Press("MoveButton"));
        // The drag starts from the farm's centre on screen.
        DragTo(ScreenOf(farm.Center), new GridDimension(3, 6));

        Assert.Equal(new GridDimension(3, 6).Position3D(), farm.transform.position);
        // After moving to 3, 6 the farm covers 5, 8, and its old tile -2, 4 is free again.
        Assert.True(GameMaster.Instance.Grid.GetTileForPos(5, 8).occupied);
        Assert.False(GameMaster.Instance.Grid.GetTileForPos(-2, 4).occupied);
        GameServer.Building onServer = Play.Account().Buildings.Single(b => b.id == farm.ServerData.id);
        // The server position changes later and is polled.
        Play.Until(() => onServer.grid_pos_x == 3 && onServer.grid_pos_z == 6);
    }

    [Fact]
    public void OnlyResidenceAndGuildhallMoveAmongSpecialBuildings()
    {
        Play.ToVillage();
        LongPress(First("town_hall"));
        Assert.True(Frames.buildingContextMenu.IsShown);
        // The town hall offers removal but not moving; residence and farm are checked through
        // CanBeMoved.
        Assert.False(Frames.buildingContextMenu.MoveButton.gameObject.activeSelf);
        Assert.True(Frames.buildingContextMenu.RemoveButton.gameObject.activeSelf);
        Assert.True(First("residence").CanBeMoved());
        Assert.True(First("farm").CanBeMoved());
    }

    // V4
    [Fact]
    public void RemovingATreePaysItsCostAndFreesTheTile()
    {
        Play.ToVillage();
        BuildingController tree = First("obstacle_tree");
        // The id is kept first because the controller is destroyed on removal.
        int id = tree.ServerData.id;
        int soft = Soft;
        int xp = Play.Account()["xp"];

        LongPress(tree);
        Assert.True(GameHost.Press("RemoveButton"));
        Assert.True(Frames.confirmationDialoge.IsShown);
        Assert.True(GameHost.Press("YesButton"));
        // Unity's == reports a destroyed object as null, so this waits for the tree to be
        // destroyed.
        Play.Until(() => tree == null);

        Assert.DoesNotContain(GameMaster.Instance.BuildingManager.FindBuildingsWithAssetID("obstacle_tree"), b => b.ServerData.id == id);
        Assert.False(GameMaster.Instance.Grid.GetTileForPos(8, -8).occupied);
        // Removal costs 10 soft and gives 2 xp; the server is checked first, and the client's xp
        // is awaited as it arrives later.
        Assert.Equal(soft - 10, Soft);
        Assert.DoesNotContain(Play.Account().Buildings, b => b.id == id);
        Assert.Equal(soft - 10, Play.Account()["soft"]);
        Assert.Equal(xp + 2, Play.Account()["xp"]);
        Play.Until(() => GameMaster.Instance.Inventory["xp"] == xp + 2);
    }

    [Fact]
    public void ABuildingUnderConstructionCannotBeRemoved()
    {
        Play.ToVillage();
        BuildingController bench = Build("bench", GlobalNames.Buildings.Category.deco_buildings, new GridDimension(0, 8));
        int soft = Soft;

        LongPress(bench);
        Assert.True(GameHost.Press("RemoveButton"));

        Assert.True(Frames.confirmationDialoge.IsShown);
        // Only Accept is shown, so the dialog informs and does not ask; pressing it leaves the
        // bench, the soft and the server record as they were.
        Assert.True(Frames.confirmationDialoge.AcceptButton.gameObject.activeSelf);
        Assert.False(Frames.confirmationDialoge.YesButton.gameObject.activeSelf);
        Assert.True(GameHost.Press("AcceptButton"));
        Play.Frames(0.3);
        Assert.True(bench.gameObject.activeSelf);
        Assert.Equal(soft, Soft);
        Assert.Contains(Play.Account().Buildings, b => b.id == bench.ServerData.id);
    }

    // V5
    [Fact]
    public void BoostingATentFromItsDrawerFinishesTheConstruction()
    {
        Play.ToVillage();
        BuildingController fountain = Build("fountain", GlobalNames.Buildings.Category.deco_buildings, new GridDimension(2, 8));
        int hard = GameMaster.Instance.Inventory["hard"];
        // The boost cost is read before the tap, as the drop in hard is checked against it.
        int cost = fountain.ConstructionProcess.BoostCost;

        Tap(fountain);
        Assert.True(Frames.constructionMenu.IsShown);
        Assert.True(GameHost.Press("BoostButton"));
        Assert.True(GameHost.Press("BoostButton"));

        // After the two presses the construction has ended on the client at once, while the
        // server's flag is polled.
        Assert.False(fountain.IsUnderConstruction);
        Assert.Equal(hard - cost, GameMaster.Instance.Inventory["hard"]);
        GameServer.Building onServer = Play.Account().Buildings.Single(b => b.id == fountain.ServerData.id);
        Play.Until(() => !onServer.is_constructing);
        Assert.Equal(hard - cost, Play.Account()["hard"]);
    }

    [Fact]
    public void AnUnboostedTentWaitsForATapToBeClaimed()
    {
        Play.ToVillage();
        BuildingController bench = Build("bench", GlobalNames.Buildings.Category.deco_buildings, new GridDimension(0, 8));
        int xp = Play.Account()["xp"];
        // Waits until the construction can be claimed, then half a second more, to show it is not
        // claimed without a tap.
        Play.Until(() => bench.ConstructionClaimable, 10);
        Play.Frames(0.5);
        Assert.True(bench.IsUnderConstruction);
        Assert.True(Play.Account().Buildings.Single(b => b.id == bench.ServerData.id).is_constructing);

        Tap(bench);

        Assert.False(bench.IsUnderConstruction);
        Play.Until(() => !Play.Account().Buildings.Single(b => b.id == bench.ServerData.id).is_constructing);
        // Claiming the bench gives 1 xp on the server.
        Assert.Equal(xp + 1, Play.Account()["xp"]);
    }

    [Fact]
    public void AFlowerbedWithoutBuildTimeIsClaimedOnceTheServerGivesItsId()
    {
        Play.ToVillage();
        BuildingController flowerbed = Build("flowerbed", GlobalNames.Buildings.Category.deco_buildings, new GridDimension(0, 8));
        // No tap here: the flowerbed finishes once its server id is set, which Build already
        // waited for.
        Play.Until(() => !flowerbed.IsUnderConstruction);
        Play.Until(() => !Play.Account().Buildings.Single(b => b.id == flowerbed.ServerData.id).is_constructing);
    }

    // V6
    [Fact]
    public void UpgradingTheFarmFromItsWindowPaysAndStartsTheUpgrade()
    {
        Play.ToVillage();
        // Level 2 on the server lets the farm's upgrade go ahead.
        ServerInventory("lvl", 2);
        BuildingController farm = First("farm");
        int soft = Soft;

        Tap(farm);
        // The Button inside the upgrade control is invoked directly; Yes then confirms.
        Frames.buildingProductionWindow.UpgradeButton.GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(GameHost.Press("YesButton"));

        Assert.True(farm.IsUpgrading);
        Assert.True(farm.IsUnderConstruction);
        // The upgrade costs 150 soft and adds an upgrading process for the farm on the server.
        Assert.Equal(soft - 150, Soft);
        GameServer.Building onServer = Play.Account().Buildings.Single(b => b.id == farm.ServerData.id);
        Play.Until(() => onServer.is_constructing);
        Assert.Contains(Play.Account().Processes, p => p.placed_object_id == farm.ServerData.id && p.asset_id == "upgrading");
        Assert.Equal(soft - 150, Play.Account()["soft"]);

        // boosted, the upgrade ends on level 2 with that level's reward
        int xp = Play.Account()["xp"];
        Tap(farm);
        Assert.True(GameHost.Press("BoostButton"));
        Assert.True(GameHost.Press("BoostButton"));
        Assert.Equal(2, farm.Level);
        Play.Until(() => onServer.upgrade_level == 2 && !onServer.is_constructing);
        // Boosting ends the upgrade at level 2 and pays 20 xp on the server.
        Assert.Equal(xp + 20, Play.Account()["xp"]);
    }

    [Fact]
    public void ACancelledUpgradeLeavesTheFarmFreeToRemove()
    {
        Play.ToVillage();
        ServerInventory("lvl", 2);
        BuildingController farm = First("farm");

        Tap(farm);
        Frames.buildingProductionWindow.UpgradeButton.GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
        // No cancels: the farm is not upgrading, so removal asks with Yes, unlike the Accept-only
        // dialog for a building under construction.
        Assert.True(GameHost.Press("NoButton"));
        Assert.False(farm.IsUpgrading);

        LongPress(farm);
        Assert.True(GameHost.Press("RemoveButton"));
        Assert.True(Frames.confirmationDialoge.YesButton.gameObject.activeSelf);
    }

    // payment
    [Fact]
    public void MissingSoftIsBoughtWithHardBeforeThePlacement()
    {
        Play.ToVillage();
        // Soft is set to 30 against the fountain's 40.
        ServerInventory("soft", 30);
        int hard = GameMaster.Instance.Inventory["hard"];
        // Cleared so the later search only sees events from this placement.
        UnityEngine.Analytics.AnalyticsEvent.Sent.Clear();

        DragTo(LiftFromBuildMenu("fountain", GlobalNames.Buildings.Category.deco_buildings), new GridDimension(2, 8));
        Assert.True(Frames.confirmationDialoge.IsShown);
        Assert.True(GameHost.Press("YesButton"));
        Play.Until(() => First("fountain") != null && First("fountain").ServerData.id != 0);

        // 10 soft missing: 2 hard (the least) buy 20 soft
        Assert.Equal(10, Soft);
        // Worked: 30 + 20 − 40 = 10 soft left, and 2 hard fewer on client and server.
        Assert.Equal(hard - 2, GameMaster.Instance.Inventory["hard"]);
        Assert.Equal(10, Play.Account()["soft"]);
        Assert.Equal(hard - 2, Play.Account()["hard"]);
        // the gems paid are reported, not the price
        Assert.Contains(UnityEngine.Analytics.AnalyticsEvent.Sent, e => e.name == "item_acquired" && (float)e.data["amount"] == 2);
    }

    [Fact]
    public void APlacementWithoutTheBuildingsTokenIsRefused()
    {
        Play.ToVillage();
        int soft = Soft;
        int buildings = Play.Account().Buildings.Count;

        DragTo(LiftFromBuildMenu("storage", GlobalNames.Buildings.Category.special_buildings), new GridDimension(2, 8));
        // The storage placement is refused with an Accept-only dialog.
        Assert.True(Frames.confirmationDialoge.IsShown);
        Assert.True(GameHost.Press("AcceptButton"));
        Play.Frames(0.3);

        // Only the storage that was already in the village remains, and tile 2, 8 stays free.
        Assert.Single(GameMaster.Instance.BuildingManager.FindBuildingsWithAssetID("storage"));
        Assert.Single(Object.FindObjectsOfType<BuildingController>(), b => b.BalancingData.Asset_id == "storage");
        Assert.False(GameMaster.Instance.Grid.GetTileForPos(2, 8).occupied);
        Assert.Equal(soft, Soft);
        Assert.Equal(buildings, Play.Account().Buildings.Count);
    }

    [Fact]
    public void TappingTheTownHallShowsTheVillageAndItsSoftRank()
    {
        Play.ToVillage();

        Tap(First("town_hall"));

        Assert.True(Frames.townhallWindow.IsShown);
        // The residence count reads 1/3.
        Assert.Equal("1/3", Frames.townhallWindow.ResidenceCountText.text);
        // Rank is one more than the number of accounts with more soft than the player; with two
        // richer accounts it would read 3.
        int rank = Play.Server.Accounts.Values.Count(a => a["soft"] > Play.Account()["soft"]) + 1;
        Play.Until(() => Frames.townhallWindow.RankText.text == rank.ToString());
    }

    [Fact]
    public void AnUpgradeAboveThePlayersLevelIsRefused()
    {
        Play.ToVillage();
        BuildingController farm = First("farm");
        int soft = Soft;

        Tap(farm);
        Frames.buildingProductionWindow.UpgradeButton.GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();

        // the soft is there, the level 2 that the upgrade has to have is not
        Assert.True(Frames.confirmationDialoge.AcceptButton.gameObject.activeSelf);
        Assert.False(Frames.confirmationDialoge.YesButton.gameObject.activeSelf);
        Assert.True(GameHost.Press("AcceptButton"));
        Play.Frames(0.3);
        Assert.False(farm.IsUnderConstruction);
        Assert.Equal(soft, Soft);
        Assert.False(Play.Account().Buildings.Single(b => b.id == farm.ServerData.id).is_constructing);
    }
}
