/*
 * Drives one placed building as a Unity component: it picks and swaps the visible model
 * (construction tent, level model, or a labelled cube when no prefab exists), sizes the collider
 * and nav-mesh obstacle from the grid footprint, and routes taps and long presses to menus.
 * Placing, upgrading, moving and demolishing change local state first and then send a form request
 * to the game server, which undoes or resyncs the change on failure. Production is a
 * first-in-first-out queue of processes in which Update ticks only the head. Each finished process
 * spawns a collectable that stays listed until it is collected locally and then on the server. A
 * separate construction process is ticked instead of the queue while building, and claiming it
 * raises the level and swaps the tent for the real model; Init must run first, since most members
 * read ServerData and BalancingData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AI;
using System;

public class BuildingController : MonoBehaviour
{

    /// <summary>
    /// OnDestroy walks this list backwards and destroys each non-null entry's game object, then
    /// clears it, except while the application is quitting.
    /// </summary>
    public List<FloatingElement> floatingElements = new List<FloatingElement>();
    public System.Action OnBuildingMoved;

    /// <summary>
    /// Raised by RegisterMayorSlotProcess and on every StartProductionProcess call, so it fires
    /// whenever a process is queued, not only when the queue head begins running.
    /// </summary>
    public event UnityEngine.Events.UnityAction OnProductionStarted;

    /// <summary>
    /// Raised from Tapped before the camera moves; ResetAction drops every subscriber at once by
    /// assigning null.
    /// </summary>
    public event UnityEngine.Events.UnityAction OnBuildingTapped;
    /// <summary>
    /// Raised after a spawned collectable has been added to the list, with the finished event and
    /// that collectable; nothing is raised when SpawnItem returns null.
    /// </summary>
    public event UnityEngine.Events.UnityAction<ProcessFinishedEvent, Collectable> OnItemSpawned;

    /// <summary>
    /// Reads the model's position rather than the root's; UpdateDimensions offsets the model by
    /// half the footprint, so this is the footprint middle, and it needs a model built by Init.
    /// </summary>
    public Vector3 Center { get { return model.transform.position; } }

    public BalancingBuilding BalancingData { get; private set; }
    public BuildingServerData ServerData { get; private set; }
    /// <summary>
    /// Can run ahead of ServerData.upgrade_level: ClaimConstructionFinished raises Level after an
    /// upgrade without touching ServerData.
    /// </summary>
    public int Level { get; protected set; }

    /// <summary>
    /// Set by UpdateDimensions from the balancing dim_x and dim_z each time a model is built.
    /// </summary>
    public GridDimension Dimension { get; private set; }

    private bool _isBeeingMoved;
    /// <summary>
    /// Moving switches the nav-mesh obstacle off, so a building still being positioned does not
    /// block navigation agents; leaving move mode switches it back on.
    /// </summary>
    public bool IsBeeingMoved
    {
        get
        {
            return _isBeeingMoved;
        }
        set
        {
            _isBeeingMoved = value;
            navMeshObstacle.enabled = !_isBeeingMoved;
        }
    }

    /// <summary>
    /// Added by LoadBehaviour only when CustomBuildingActions returns a type for the asset id; it
    /// receives the OnInit, OnInitBuilt or OnInitLoaded and OnClaim hooks.
    /// </summary>
    private BuildingBehaviour customBehaviour;

    /// <summary>
    /// Set in OnApplicationQuit so OnDestroy skips destroying the floating elements during
    /// shutdown.
    /// </summary>
    private bool applicationIsQuitting;

    #region production queueing
    /// <summary>
    /// Spawned rewards not yet collected; any entry here makes Deconstruct refuse.
    /// </summary>
    private List<Collectable> collectables = new List<Collectable>();
    /// <summary>
    /// The head is the running process and the rest wait; entries leave only through
    /// ProductionFinished or ClearAllProcesses.
    /// </summary>
    private Queue<ProductionProcess> productionQueue = new Queue<ProductionProcess>();
    public Queue<ProductionProcess> ProductionQueue { get { return productionQueue; } private set { productionQueue = value; } }
    #endregion

    #region animator
    /// <summary>
    /// Re-read whenever the model is replaced and may be null, so every use is null-checked.
    /// </summary>
    private Animator animator;
    /// <summary>
    /// Created the first time SetWorkingFX is switched on and a smoke anchor exists; after that,
    /// only its emission is toggled.
    /// </summary>
    private ParticleSystem smokeFX;
    #endregion

    #region construction queueing
    /// <summary>
    /// True from a paid placement or upgrade, or from a server process named "constructing" or
    /// "upgrading", until ClaimConstructionFinished.
    /// </summary>
    public bool IsUnderConstruction { get; private set; }
    /// <summary>
    /// While true, Level still holds the old level; the construction process reads the next level's
    /// build action instead.
    /// </summary>
    public bool IsUpgrading { get; private set; }
    public ProductionProcess ConstructionProcess { get; private set; }
    #endregion

    #region UI
    private CollectablePanel colPanel;

    /// <summary>
    /// Lazily instantiates the collectable panel on first access and targets it at this building
    /// with a 5 unit upward offset, so CollectableAnchor and SpawnItem both create it on demand.
    /// </summary>
    private CollectablePanel collectablePanel
    {
        get
        {
            if (colPanel == null)
            {
                colPanel = Instantiate(GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<GameObject>("pref_CollectablePanel")).GetComponent<CollectablePanel>();
                colPanel.SetTarget(this, new Vector3(0, 5f, 0f));
            }
            return colPanel;
        }
    }

    public RectTransform CollectableAnchor
    {
        get
        {
            return collectablePanel.transform as RectTransform;
        }
    }

    #endregion

    /// <summary>
    /// Set when a boost payment succeeds; CollectAllProductionsOnServer refunds this amount as hard
    /// currency if the boost request then fails.
    /// </summary>
    private int lastPayedBoostCost;

    /// <summary>
    /// Ticked by Update beside the queue head whenever the building is not constructing; it is
    /// never queued, so queue clearing leaves it alone.
    /// </summary>
    private ProductionProcess mayorSlotProcessToUpdate;

    /// <summary>
    /// Set when an unboosted construction finishes; a tap then claims it instead of opening the
    /// construction menu.
    /// </summary>
    public bool ConstructionClaimable;

    #region UNITY
    BoxCollider boxCollider;
    UnityEngine.AI.NavMeshObstacle navMeshObstacle;
    public BasicHoldDownHandler HoldDownHandler { get; private set; }

    /// <summary>
    /// Caches the collider, obstacle and hold-down handler that later members use without null
    /// checks, and wires normal press to Tapped and hold to LongTapped.
    /// </summary>
    private void Awake()
    {
        boxCollider = GetComponent<BoxCollider>();
        navMeshObstacle = GetComponent<UnityEngine.AI.NavMeshObstacle>();
        HoldDownHandler = GetComponent<BasicHoldDownHandler>();
        IsUnderConstruction = false;
        IsUpgrading = false;

        if (HoldDownHandler != null)
        {
            HoldDownHandler.NormalPress += Tapped;
            HoldDownHandler.HoldDown += LongTapped;
            // Reaching the drag threshold cancels the current press through the handler's own
            // ForceUnpress.
            HoldDownHandler.DragThresholdReached += HoldDownHandler.ForceUnpress;
        }
        else
        {
            Debug.LogError("No HolddownHandler found for " + gameObject.name);
        }
    }
    #endregion

    #region initialize
    GameObject model;

    /// <summary>
    /// Replaces any earlier mayor slot process; Update ticks only the latest one.
    /// </summary>
    public void RegisterMayorSlotProcess(ProductionProcess mayorProcess)
    {
        mayorSlotProcessToUpdate = mayorProcess;
        if (OnProductionStarted != null)
            OnProductionStarted();
    }

    public void ResetAction()
    {
        OnBuildingTapped = null;
    }

    /// <summary>
    /// Prepares a brand-new placement: ServerData gets no id here, since the id arrives in
    /// PlaceBuildingOnServer's response. The building starts in move mode with collider and
    /// obstacle off, so it neither blocks nor is hit while being positioned; PlaceLocally turns
    /// both back on and registers it with BuildingManager.
    /// </summary>
    public void Init(BalancingBuilding balancingData, int startLvl = 1)
    {
        ServerData = new BuildingServerData();
        ServerData.asset_id = balancingData.Asset_id;
        ServerData.upgrade_level = startLvl;

        BalancingData = balancingData;
        Level = startLvl;

        IsBeeingMoved = true;
        navMeshObstacle.enabled = false;
        boxCollider.enabled = false;

        UpdateModel();

        SharedInit();

        if (customBehaviour != null)
        {
            customBehaviour.OnInitBuilt();
        }
    }

    /// <summary>
    /// Builds the building from a server record and is also how ResyncBuildingDataCo reinitialises
    /// an existing one. With the default null process list, the current queue and collectables stay
    /// untouched.
    /// </summary>
    public void Init(BuildingServerData serverData, BalancingBuilding balancingData, List<ProcessServerData> processes = null)
    {
        ServerData = serverData;
        // Read before UpdateModel so that a building still constructing shows the tent instead of
        // its level model.
        IsUnderConstruction = serverData.is_constructing;

        IsBeeingMoved = false;
        BalancingData = balancingData;
        Level = serverData.upgrade_level;

        GameMaster.Instance.Grid.SetGridOccupied(this, true);

        UpdateModel(IsUnderConstruction);
        navMeshObstacle.enabled = true;
        // The grid position becomes the root's world position, which is the footprint corner; the
        // model inside sits offset by half the footprint.
        transform.position = new GridDimension(serverData.grid_pos_x, serverData.grid_pos_z).Position3D();
        SetDecalsInvisibleInRange();

        LoadProcessesFromServer(processes);

        GameMaster.Instance.BuildingManager.AddBuilding(this);

        SharedInit();

        if (customBehaviour != null)
        {
            customBehaviour.OnInitLoaded();
        }
    }

    /// <summary>
    /// Evaluates if this building will be counted into the townscore.
    /// </summary>
    public bool IsCountedAsBuilding()
    {
        // Obstacles and the village square are left out of the count; every other asset id counts.
        if (IsObstacle() || BalancingData.Asset_id == "village_square")
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Evaluates if this building is an obstacle (e.g. flowers, decals)
    /// </summary>
    /// <returns></returns>
    public bool IsObstacle()
    {
        // A prefix match, so any asset id beginning with "obstacle" counts as an obstacle.
        if (BalancingData.Asset_id.StartsWith("obstacle"))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    void SharedInit()
    {
        // Names the object from asset id and level, so asset A at level 2 becomes "Building[A_2]",
        // then attaches a custom behaviour if one is registered.
        if (ServerData != null)
        {
            gameObject.name = "Building[" + ServerData.asset_id + "_" + ServerData.upgrade_level + "]";
            LoadBehaviour();
        }
    }

    void LoadBehaviour()
    {
        System.Type behaviourType = CustomBuildingActions.GetCustomAction(ServerData.asset_id);

        if (behaviourType != null)
        {
            // The component is created on this game object and handed this controller through
            // OnInit right away.
            customBehaviour = gameObject.AddComponent(behaviourType) as BuildingBehaviour;
            customBehaviour.OnInit(this);
        }
    }

    /// <summary>
    /// Replaces the current model: destroys the old one, instantiates the tent or the level model,
    /// parents it without keeping world position so the prefab's local transform applies, and
    /// recomputes the colliders.
    /// </summary>
    private void UpdateModel(bool useTent = false)
    {
        if (model != null)
        {
            Destroy(model);
            model = null;
        }

        if (useTent)
        {
            model = InstantiateTentModel();
        }
        else
        {
            model = InstantiateStageModel();
        }

        animator = model.GetComponent<Animator>();
        model.transform.SetParent(transform, false);

        UpdateDimensions();
    }

    /// <summary>
    /// Marks the tent finished through its FINISHED trigger while the building waits for the player
    /// to claim it.
    /// </summary>
    private void UpdateModelFinished()
    {
        Animator anim = model.GetComponent<Animator>();
        if (anim != null)
        {
            anim.SetTrigger("FINISHED");
        }
    }

    private void UpdateModelClaim()
    {
        StartCoroutine(UpdateModelClaimCo());
    }

    /// <summary>
    /// Swaps tent for real model with an overlap: after 0.5 s the level model is created beside the
    /// tent, and the tent plays CLAIM. One frame later its animator has entered that state, so the
    /// wait uses that clip's length before the tent is destroyed. A tent without an animator is
    /// destroyed right after the end of frame.
    /// </summary>
    private IEnumerator UpdateModelClaimCo()
    {
        yield return new WaitForSeconds(0.5f);
        GameObject tent = model;
        model = InstantiateStageModel();
        model.transform.SetParent(transform, false);
        animator = model.GetComponent<Animator>();
        UpdateDimensions();
        yield return new WaitForEndOfFrame();

        Animator tentAnimation = tent.GetComponent<Animator>();
        if (tentAnimation != null)
        {
            tentAnimation.SetTrigger("CLAIM");
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(tentAnimation.GetCurrentAnimatorStateInfo(0).length);
        }
        Destroy(tent);
    }

    public GameObject InstantiateStageModel()
    {
        string id = BalancingData.Asset_id;
        // Level 1 uses the bare asset id, so asset A looks up "pref_A" and at level 3 looks up
        // "pref_A_3"; a missing prefab falls back to the labelled cube.
        if (Level > 1)
            id += "_" + Level;
        GameObject prefab = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<GameObject>("pref_" + id);
        if (prefab == null)
        {
            return GetDummyModel();
        }
        GameObject instance = Instantiate(prefab);
        instance.name = "mdl";
        return instance;
    }

    public GameObject InstantiateTentModel()
    {
        GameObject prefab = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<GameObject>("pref_Building_Construction_Tent");
        GameObject instance = Instantiate(prefab);
        instance.name = "mdl";
        return instance;
    }

    private GameObject GetDummyModel()
    {
        float _height = 3f;
        GameObject dummyModel = GameObject.CreatePrimitive(PrimitiveType.Cube);
        // The cube is one unit smaller than the footprint on each ground axis, so a 4 by 4
        // footprint gives a 3 by 3 base, 3 units tall.
        dummyModel.transform.localScale = new Vector3((BalancingData.dim_x - 1), _height, (BalancingData.dim_z - 1));
        GameObject text = new GameObject("TextMesh");
        TextMesh textMesh = text.AddComponent<TextMesh>();
        textMesh.text = BalancingData.Asset_id + "_" + Level;
        textMesh.fontSize = 20;
        textMesh.color = Color.black;
        textMesh.alignment = TextAlignment.Center;
        textMesh.anchor = TextAnchor.MiddleCenter;
        text.transform.localScale = Vector3.one * 0.25f;
        // The label starts at the world origin and is lifted by half the cube height, 1.5, before
        // parenting, which keeps that world position; the 90 degree turn lays it flat so it can be
        // read from above.
        text.transform.position = text.transform.position + (Vector3.up * _height * 0.5f);
        text.transform.parent = dummyModel.transform;
        text.transform.Rotate(text.transform.right, 90f);
        dummyModel.name = "mdl";
        return dummyModel;
    }

    /// <summary>
    /// For a 4 by 3 footprint the model sits at (2, 0.1, 1.5), and the collider is 3 by 1.5 by 2
    /// centred at (2, 0.75, 1.5). The village square uses the full 4 by 3 base; Mathf.Max keeps a
    /// 1-wide footprint at least 1 unit wide.
    /// </summary>
    private void UpdateDimensions()
    {
        this.Dimension = new GridDimension(BalancingData.dim_x, BalancingData.dim_z);
        model.transform.localPosition = new Vector3(Dimension.x / 2.0f, 0.1f, Dimension.z / 2.0f);
        float height = 1.5f;

        Vector3 boxDimension;
        if (!ServerData.asset_id.StartsWith("village_square"))
            boxDimension = new Vector3(Mathf.Max(1, Dimension.x - 1), height, Mathf.Max(1, Dimension.z - 1));
        else
            boxDimension = new Vector3(Mathf.Max(1, Dimension.x), height, Mathf.Max(1, Dimension.z));

        // Obstacles get an obstacle one unit larger than the footprint, 5 by 4 for the example
        // above; all other buildings get three quarters of the collider box, 2.25 by 1.125 by 1.5.
        if (ServerData.asset_id.StartsWith("obstacle"))
            navMeshObstacle.size = new Vector3(Mathf.Max(1, Dimension.x + 1), height, Mathf.Max(1, Dimension.z + 1));
        else
            navMeshObstacle.size = boxDimension * 0.75f;

        Vector3 boxCenter = new Vector3(Dimension.x / 2.0f, height / 2.0f, Dimension.z / 2.0f);

        boxCollider.center = boxCenter;
        boxCollider.size = boxDimension;

        navMeshObstacle.center = boxCenter;
    }

    #endregion

    #region start server interaction
    /// <summary>
    /// Only records the target cell and asks for payment; nothing else changes until the payment's
    /// positive action runs PlaceLocally.
    /// </summary>
    public void Place(GridDimension pos)
    {
        ServerData.grid_pos_x = pos.x;
        ServerData.grid_pos_z = pos.z;
        TryStartConstructionLocally(1, false);
    }

    /// <summary>
    /// Commits locally before the server answers; MoveBuildingOnServer's failure path reinitialises
    /// from the server's stored position.
    /// </summary>
    public void Move(GridDimension pos)
    {
        ServerData.grid_pos_x = pos.x;
        ServerData.grid_pos_z = pos.z;
        MoveLocally();
    }

    /// <summary>
    /// Refuses while anything is queued, constructing, upgrading or waiting to be collected.
    /// Otherwise the destroy GIVE cost is paid and the building is hidden at once. Server success
    /// then destroys it and pays the destroy EARN rewards, while failure reactivates it.
    /// </summary>
    public void Deconstruct()
    {
        // if we are busy / constructing return;
        if (ProductionQueue.Count > 0 || IsUnderConstruction || IsUpgrading || collectables.Count > 0)
        {
            Singleton<GUIController>.Instance.frames.confirmationDialoge.Show(GUIFrameWindowConfirmation.WindowType.Accept, GameMaster.Instance.LocaManager.GetLocalisedString("#gui.dialoge_payment_deconstruction_header"), GameMaster.Instance.LocaManager.GetLocalisedString("#gui.dialoge_demolish_during_production"));
        }
        else
        {
            InventoryPayment payment = new InventoryPayment();
            payment.giveRequirements = BalancingData.GetRequirements(Level, "destroy", "GIVE");
            payment.headerText = GameMaster.Instance.LocaManager.GetLocalisedString("gui", "dialoge_payment_deconstruction_header");
            payment.positiveAction = delegate
            {
                gameObject.SetActive(false);
                DeconstructBuildingOnServer();
            };
            payment.OnSpentHardForSoftAction = delegate (int amount)
            {
                CyviVel.AnalyticsManager.HARDCURRENCYTRANSACTIONCONTEXT context = IsObstacle() ? CyviVel.AnalyticsManager.HARDCURRENCYTRANSACTIONCONTEXT.HardForMissingSoftDeconstructObstacle : CyviVel.AnalyticsManager.HARDCURRENCYTRANSACTIONCONTEXT.HardForMissingSoftDeconstructBuilding;
                Messenger.Broadcast<int, CyviVel.AnalyticsManager.HARDCURRENCYTRANSACTIONCONTEXT, string>("hardCurrencySpent",
                    amount, context, ServerData.asset_id);
            };
            payment.Execute();
        }
    }

    /// <summary>
    /// For an upgrade, level is the current level and both requirement sets are read for level + 1;
    /// for a new placement, level is the target level, 1 from Place. A second call while
    /// constructing does nothing.
    /// </summary>
    public void TryStartConstructionLocally(int level, bool isUpgrade)
    {
        if (IsUnderConstruction) return;
        InventoryPayment payment = new InventoryPayment();

        if (isUpgrade)
        {
            payment.giveRequirements = BalancingData.GetRequirements(level + 1, "build", "GIVE");
            payment.haveRequirements = BalancingData.GetRequirements(level + 1, "build", "HAVE");
        }
        else
        {
            payment.giveRequirements = BalancingData.GetRequirements(level, "build", "GIVE");
            payment.haveRequirements = BalancingData.GetRequirements(level, "build", "HAVE");
        }

        payment.headerText = GameMaster.Instance.LocaManager.GetLocalisedString("gui", isUpgrade ? "dialoge_payment_upgrade_header" : "dialoge_payment_construction_header");
        payment.positiveAction = () =>
        {
            // Set only once paid, so a cancelled upgrade leaves the building as it was.
            IsUpgrading = isUpgrade;
            PlaceLocally(level, isUpgrade);
            Singleton<GUIController>.Instance.HideCurrentFrame();
        };

        if (!isUpgrade)
        {
            // Cancelling the payment for a new placement destroys the unplaced building, and that
            // payment shows no confirmation dialogue.
            payment.negativeAction = AbortConstruction;
            payment.showConfirmationDialoge = false;
        }

        payment.OnSpentHardForSoftAction += delegate (int amount)
        {
            CyviVel.AnalyticsManager.HARDCURRENCYTRANSACTIONCONTEXT context;

            if (isUpgrade)
            {
                context = CyviVel.AnalyticsManager.HARDCURRENCYTRANSACTIONCONTEXT.HardForMissingSoftUpgrade;
            }
            else
            {
                context = CyviVel.AnalyticsManager.HARDCURRENCYTRANSACTIONCONTEXT.HardForMissingSoftConstruction;
            }

            Messenger.Broadcast<int, CyviVel.AnalyticsManager.HARDCURRENCYTRANSACTIONCONTEXT, string>("hardCurrencySpent", amount, context, ServerData.asset_id);
        };

        payment.Execute();

    }

    /// <summary>
    /// IsUpgrading is already set by the caller, so CreateConstructionProcess reads the build
    /// action of Level + 1 for upgrades, and Level itself is not raised until the claim.
    /// </summary>
    private void PlaceLocally(int level, bool isUpgrade)
    {
        // Adds one unit of the building's own asset id to the inventory for each placement or
        // upgrade.
        GameMaster.Instance.Inventory.Add(BalancingData.Asset_id, 1);

        Level = level;
        ConstructionProcess = CreateConstructionProcess();
        ConstructionProcess.Start();

        Messenger.Broadcast("construction");

        IsUnderConstruction = true;
        navMeshObstacle.enabled = true;
        boxCollider.enabled = true;

        GameMaster.Instance.Grid.SetGridOccupied(this, true);

        // The request is asynchronous, so the tent and grid changes below happen before any
        // answer; a failed placement later runs DeconstructLocally.
        if (!isUpgrade)
            PlaceBuildingOnServer();
        else
            UpgradeBuildingOnServer();

        // A build time of zero or less shows the level model straight away;
        // PlaceBuildingOnServer's success then claims the construction immediately.
        if (BalancingData.levels[level].actions["build"].time <= 0)
            UpdateModel();
        else
            UpdateModel(true);

        SetDecalsInvisibleInRange();

        GameMaster.Instance.BuildingManager.AddBuilding(this);
    }

    /// <summary>
    /// Occupies the new cells and hides decals there, leaves move mode so the obstacle is enabled
    /// again, snaps to the grid and then informs the server.
    /// </summary>
    private void MoveLocally()
    {
        GameMaster.Instance.Grid.SetGridOccupied(this, true);
        SetDecalsInvisibleInRange();
        IsBeeingMoved = false;
        transform.position = new GridDimension(ServerData.grid_pos_x, ServerData.grid_pos_z).Position3D();
        MoveBuildingOnServer();

    }

    /// <summary>
    /// Does nothing for obstacles. For other buildings, the box covers the footprint starting at
    /// the root corner, so a 4 by 2 footprint gets half extents (2, 2, 1) centred at +(2, 1, 1),
    /// from 1 below to 3 above the ground. Only decals marked destroyable and still visible are
    /// hidden.
    /// </summary>
    private void SetDecalsInvisibleInRange()
    {
        if (!IsObstacle())
        {
            // ask for decal destriction when player places a building (not flower)
            Vector3 halfExtents = new Vector3(BalancingData.dim_x / 2f, 2f, BalancingData.dim_z / 2f);
            Vector3 brushCenter = transform.position + new Vector3(halfExtents.x, halfExtents.y / 2f, halfExtents.z);

            int decalLayerMask = 1 << LayerMask.NameToLayer("Decal");
            Collider[] colliders = Physics.OverlapBox(brushCenter, halfExtents, transform.rotation, decalLayerMask);

            foreach (Collider hitcollider in colliders)
            {
                DecalController dc = hitcollider.GetComponent<DecalController>();
                if (dc != null && dc.destroyable && dc.IsVisible)
                {
                    GameMaster.Instance.DecalsManager.SetDecalInvisible(dc);
                }
            }
        }
    }

    /// <summary>
    /// Frees the grid cells, pays the current level's destroy EARN rewards, flying from the
    /// building's screen position, and unregisters and destroys the building; failed placements
    /// also come through here.
    /// </summary>
    private void DeconstructLocally()
    {
        GameMaster.Instance.Grid.SetGridOccupied(this, false);
        GameMaster.Instance.Inventory.ClaimRewards(
            BalancingData.GetRequirements(Level, "destroy", "EARN"),
            CachedSingleton<CameraController>.Instance.cam.WorldToScreenPoint(Center));
        GameMaster.Instance.BuildingManager.RemoveBuilding(this);
        Destroy(gameObject);
    }

    /// <summary>
    /// Goods with a GIVE list are checked first and spent only when all requirements are met; on
    /// false, nothing is spent and startedProcess stays null. Goods without a GIVE list always
    /// start.
    /// </summary>
    public bool TryStartProductionLocally(Producable good, out ProductionProcess startedProcess)
    {

        startedProcess = null;

        // check if production requires another good (e.g. baking bread)
        if (good.actions.ContainsKey("GIVE"))
        {
            List<BalancingRequirement> requirements = good.actions["GIVE"];

            if (GameMaster.Instance.Inventory.CheckGiveRequirements(requirements))
            { // check if we have enough resources
                // The true flag here is passed on to the inventory's requirement execution along
                // with the GIVE list.
                GameMaster.Instance.Inventory.ExecuteRequirements(requirements, true);

                startedProcess = new ProductionProcess(good, ServerData.id);
                StartProductionProcess(startedProcess);
                return true;
            }
            else
            {
                // exit early, producing is not possible without resources
                return false;
            }
        }
        else
        {
            // no resources needed
            startedProcess = new ProductionProcess(good, ServerData.id);
            StartProductionProcess(startedProcess);
            return true;
        }
    }

    private void PlaceBuildingOnServer()
    {
        WWWForm form = new WWWForm();
        form.AddField("placed_object[asset_id]", BalancingData.Asset_id);
        form.AddField("placed_object[grid_pos_x]", ServerData.grid_pos_x);
        form.AddField("placed_object[grid_pos_z]", ServerData.grid_pos_z);

        ServerRequest<int> request = new ServerRequest<int>("gamestate/buildings/place");
        request.subkey = "building/id";
        // The new id is read from the building/id key of the response and must be stored before a
        // zero-time build is claimed, since that claim posts the id to the collect endpoint.
        request.positiveAction = (int id) =>
        {
            ServerData.id = id;
            if (BalancingData.levels[this.Level].actions["build"].time <= 0)
            {
                ClaimConstructionFinished();
            }
        };
        request.negativeAction = (ServerResponse response) =>
        {
            DeconstructLocally();
        };
        request.form = form;
        request.Send();


    }

    private void UpgradeBuildingOnServer()
    {
        WWWForm form = new WWWForm();
        form.AddField("building_id", ServerData.id);

        ServerRequest request = new ServerRequest("gamestate/buildings/upgrade");
        // On failure the whole building is reinitialised from the server record.
        request.negativeAction = (ServerResponse response) =>
        {
            ResyncWithServer();
        };
        request.form = form;
        request.Send();
    }

    private void MoveBuildingOnServer()
    {
        // locally the building is already moved. So let's reload to ensure data consistency
        WWWForm form = new WWWForm();
        form.AddField("move_object[building_id]", ServerData.id);
        form.AddField("move_object[grid_pos_x]", ServerData.grid_pos_x);
        form.AddField("move_object[grid_pos_z]", ServerData.grid_pos_z);

        ServerRequest request = new ServerRequest("gamestate/buildings/move");
        request.negativeAction = (response) =>
        {
            ResyncWithServer();
        };
        request.form = form;
        request.Send();

    }

    /// <summary>
    /// The building was hidden by Deconstruct; only a confirmed response destroys it, so a
    /// rejection can simply show it again.
    /// </summary>
    private void DeconstructBuildingOnServer()
    {
        WWWForm form = new WWWForm();
        form.AddField("building_id", ServerData.id);

        ServerRequest request = new ServerRequest("gamestate/buildings/deconstruct");
        request.positiveAction = () =>
        {
            DeconstructLocally();
        };
        request.negativeAction = (response) =>
        {
            AbortDeconstruction();
        };
        request.form = form;
        request.Send();
    }

    /// <summary>
    /// Used only as the cancel action of a new placement's payment, when nothing has been
    /// registered yet.
    /// </summary>
    private void AbortConstruction()
    {
        Destroy(gameObject);
    }

    private void AbortDeconstruction()
    {
        gameObject.SetActive(true);
    }

    #endregion

    #region production start local

    /// <summary>
    /// Sorting by end time puts the earliest-ending process at the head, so queue order matches
    /// completion order; the list passed in is sorted in place. Null input leaves everything as it
    /// is, while a list, even an empty one, first clears the queue and collectables.
    /// </summary>
    public void LoadProcessesFromServer(List<ProcessServerData> processes)
    {
        if (processes != null)
        {
            // sort processes by the time they end;
            processes.Sort(delegate (ProcessServerData a, ProcessServerData b)
            {
                return System.DateTime.Compare(a.production_ending_at, b.production_ending_at);
            });
            // this will discard running productions
            ClearAllProcesses();

            foreach (ProcessServerData processData in processes)
            {
                LoadProcessFromServer(processData);
            }
        }
    }

    private void LoadProcessFromServer(ProcessServerData processData)
    {
        // Construction records become the construction process instead of entering the queue; a
        // running production is queued, while one already past its end time spawns its reward at
        // once as unboosted.
        if (processData.asset_id == "constructing" || processData.asset_id == "upgrading")
        {
            ConstructionProcess = CreateConstructionProcess(processData);
            ConstructionProcess.Start();

            IsUnderConstruction = true;
            if (processData.asset_id == "upgrading")
            {
                IsUpgrading = true;
            }
        }
        else
        {
            if (TimeHelper.GetDurationToEndTime(processData.production_ending_at) > 0)
            {
                StartProductionProcess(new ProductionProcess(processData, ServerData.id));
            }
            else
            {
                SpawnProductionRewards(new ProcessFinishedEvent(new ProductionProcess(processData, ServerData.id), false));
            }
        }
    }

    /// <summary>
    /// Unsubscribing keeps discarded processes from calling ProductionFinished later; the
    /// construction process and the mayor slot process are not touched.
    /// </summary>
    private void ClearAllProcesses()
    {
        while (productionQueue.Count > 0)
        {
            ProductionProcess process = productionQueue.Dequeue();
            process.ProcessFinished -= ProductionFinished;
        }
        foreach (Collectable col in collectables)
        {
            Destroy(col.gameObject);
        }
        collectables.Clear();
    }

    /// <summary>
    /// A process starts only if it becomes the head: on an empty queue the count reaches 1 and it
    /// starts, while a second one waits until ProductionFinished dequeues the first.
    /// </summary>
    private ProductionProcess StartProductionProcess(ProductionProcess process)
    {
        if (OnProductionStarted != null)
            OnProductionStarted();

        // register for completion!
        process.ProcessFinished += ProductionFinished;

        ProductionQueue.Enqueue(process);

        // start next job if it is the first in queue
        if (ProductionQueue.Count == 1)
            StartNextProduction();

        UpdateAnimation();

        return process;
    }

    /// <summary>
    /// Built locally from the balancing build action of Level, or Level + 1 while upgrading, or
    /// restored from a server record; either way, its completion goes to ConstructionFinished.
    /// </summary>
    private ProductionProcess CreateConstructionProcess(ProcessServerData processData = null)
    {
        ProductionProcess process;

        if (processData == null)
        {
            Producable goodToProduce = new Producable();
            goodToProduce.asset_id = BalancingData.Asset_id;
            BalancingAction buildAction = BalancingData.levels[Level + (IsUpgrading ? 1 : 0)].actions["build"];
            goodToProduce.actions = buildAction.req;
            goodToProduce.time = buildAction.time;

            process = new ProductionProcess(goodToProduce, ServerData.id);
        }
        else
        {
            process = new ProductionProcess(processData, ServerData.id);
        }
        process.ProcessFinished += ConstructionFinished;
        return process;
    }

    public void BoostCurrentProduction()
    {
        // Boosts only the queue head; on an empty queue nothing happens.
        ProductionProcess prod = GetCurrentProduction();
        if (prod != null)
        {
            BoostProduction(prod);
        }
    }

    /// <summary>
    /// Charges the process's boost cost in hard currency without a confirmation dialogue. On
    /// success it keeps the amount for a possible refund, reports it with a context chosen from the
    /// good's category, then boosts the process and closes the current window.
    /// </summary>
    private void BoostProduction(ProductionProcess process)
    {
        InventoryPayment payment = new InventoryPayment();
        payment.giveRequirements = new List<BalancingRequirement>() { new BalancingRequirement() { amount = process.BoostCost, reference = "hard" } };
        payment.showConfirmationDialoge = false;
        payment.headerText = GameMaster.Instance.LocaManager.GetLocalisedString("gui", "dialoge_payment_boost_production_header");
        payment.positiveAction = () =>
        {
            lastPayedBoostCost = process.BoostCost;
            #region track spent hard currency
            string category = process.Good.category;
            string additionalTrackingIdentifier = ServerData.asset_id;

            CyviVel.AnalyticsManager.HARDCURRENCYTRANSACTIONCONTEXT transactionContext = CyviVel.AnalyticsManager.HARDCURRENCYTRANSACTIONCONTEXT.BoostNormalProduction;

            // Goods and events are tracked by the good's asset id; anything else counts as an
            // upgrade or construction boost, tracked by the building's asset id.
            if (category == "goods")
            {
                transactionContext = CyviVel.AnalyticsManager.HARDCURRENCYTRANSACTIONCONTEXT.BoostNormalProduction;
                additionalTrackingIdentifier = process.Good.asset_id;
            }
            else if (category == "events")
            {
                transactionContext = CyviVel.AnalyticsManager.HARDCURRENCYTRANSACTIONCONTEXT.BoostEventProduction;
                additionalTrackingIdentifier = process.Good.asset_id;
            }
            else
            {
                if (IsUpgrading)
                {
                    transactionContext = CyviVel.AnalyticsManager.HARDCURRENCYTRANSACTIONCONTEXT.BoostUpgrading;
                }
                else if (IsUnderConstruction)
                {
                    transactionContext = CyviVel.AnalyticsManager.HARDCURRENCYTRANSACTIONCONTEXT.BoostConstruction;
                }
                else
                {
                    Debug.LogError("Production was boosted, but was wether good/event, nor upgrading/contructing! Category of process: " + process.Good.category + ". Asset ID: " + process.Good.asset_id);
                    // This should not happen!
                }
            }
            Messenger.Broadcast<int, CyviVel.AnalyticsManager.HARDCURRENCYTRANSACTIONCONTEXT, string>("hardCurrencySpent", payment.giveRequirements[0].amount, transactionContext, additionalTrackingIdentifier);
            #endregion
            process.Boost();
            Singleton<GUIController>.Instance.HideCurrentFrame();

        };
        payment.negativeAction += delegate
        {
            Debug.LogError(string.Format("Process \"{0}\" could not be boosted on server!", process.Good.asset_id));
        };
        payment.Execute();
    }

    /// <summary>
    /// Only peeks and starts the head; removing it from the queue happens in ProductionFinished.
    /// </summary>
    private void StartNextProduction()
    {
        if (ProductionQueue.Count >= 1)
        {
            ProductionProcess nextProcess = productionQueue.Peek();
            nextProcess.Start();
            UpdateAnimation();

            Messenger.Broadcast<ProductionProcess>("productionStarted", nextProcess);
        }
    }

    public ProductionProcess GetCurrentProduction()
    {
        if (ProductionQueue.Count > 0)
        {
            return ProductionQueue.Peek();
        }
        return null;
    }

    /// <summary>
    /// Dequeues the head even when it is not the finished process, only logging a warning. If more
    /// work remains, a server resync without reinitialising runs, and then the next process starts.
    /// </summary>
    private void ProductionFinished(ProcessFinishedEvent e)
    {
        e.FinishedProcess.ProcessFinished -= ProductionFinished;

        if (productionQueue.Dequeue() != e.FinishedProcess)
        {
            Debug.LogWarning("Production was finished but not first in queue!");
        }

        if (ProductionQueue.Count > 0)
            ResyncWithServer(false);

        UpdateAnimation();

        // unqueue next process and start it
        StartNextProduction();

        if (e.FinishedProcess != ConstructionProcess)
        {
            // Rewards spawn only for goods and events known to the balancing data, or for "idle";
            // idle rewards send no finished or boosted message.
            if (GameMaster.Instance.Balancing.all_events_and_goods.ContainsKey(e.FinishedProcess.Good.asset_id) || e.FinishedProcess.Good.asset_id == "idle")
            {
                SpawnProductionRewards(e);
                if (e.FinishedProcess.Good.asset_id != "idle")
                {
                    if (e.WasBoosted)
                    {
                        Messenger.Broadcast("boosted");
                    }
                    else
                    {
                        Messenger.Broadcast("production_finished");
                    }
                }
            }
        }
        // A boosted finish collects at once with the boost flag, so the server receives the boost
        // request rather than a plain collect.
        if (e.WasBoosted)
            CollectAllGoods(true);
    }

    /// <summary>
    /// Lets other code spawn a reward for a finished event without going through the queue.
    /// </summary>
    public void InjectProductionReward(ProcessFinishedEvent e)
    {
        SpawnProductionRewards(e);
    }

    private void SpawnProductionRewards(ProcessFinishedEvent e)
    {
        // An idle process has no reward of its own, so its actions are replaced by the current
        // level's idle EARN requirements before the collectable is built.
        if (e.FinishedProcess.Good.asset_id == "idle")
        {
            e.FinishedProcess.Good.actions = new Dictionary<string, List<BalancingRequirement>>();
            e.FinishedProcess.Good.actions.Add("EARN", BalancingData.GetRequirements(Level, "idle", "EARN"));
        }

        Collectable c = SpawnItem(e.FinishedProcess.Good);
        if (c != null)
        {
            // Automated processes mark their collectable so CollectMayorSlotCollectable and
            // CollectAllGoods can treat it separately.
            if (e.FinishedProcess.GetIsAutomatedProcess())
            {
                c.IsAutomatedProductionCollectable = true;
            }
            collectables.Add(c);
            if (OnItemSpawned != null)
            {
                OnItemSpawned(e, c);
            }
        }
        else
        {
            Debug.LogWarning("No collectable for " + e.FinishedProcess.Good.asset_id);
        }

    }

    #endregion

    #region construction

    /// <summary>
    /// Does nothing unless the building is constructing; otherwise it goes through the same
    /// hard-currency payment as productions.
    /// </summary>
    public void BoostConstructionProcess()
    {
        if (!IsUnderConstruction)
            return;
        BoostProduction(ConstructionProcess);
    }

    /// <summary>
    /// A boosted construction is claimed on the spot with the boost flag; otherwise the tent is
    /// marked finished and the claim waits for a tap.
    /// </summary>
    private void ConstructionFinished(ProcessFinishedEvent e)
    {
        Messenger.Broadcast("constructionFinished");

        e.FinishedProcess.ProcessFinished -= ConstructionFinished;


        ConstructionClaimable = true;

        if (e.WasBoosted)
        {
            ClaimConstructionFinished(true);
        }
        else
        {
            UpdateModelFinished();
        }
    }

    /// <summary>
    /// An upgrade raises Level first, so the model and the build EARN rewards below use the new
    /// level: an upgrade from 2 loads "pref_A_3" and pays level 3's rewards. A boosted claim swaps
    /// the model at once, while a normal claim runs the delayed tent animation.
    /// </summary>
    public void ClaimConstructionFinished(bool wasBoosted = false)
    {
        if (IsUpgrading)
        {
            Level++;
            IsUpgrading = false;
        }

        if (customBehaviour != null)
        {
            customBehaviour.OnClaim();
        }

        ConstructionProcess = null;
        IsUnderConstruction = false;
        ConstructionClaimable = false;
        if (wasBoosted)
        {
            UpdateModel();
        }
        else
        {
            UpdateModelClaim();
        }

        List<BalancingRequirement> requirements = BalancingData.GetRequirements(Level, "build", "EARN");

        // costruction finished; rewards for public storage
        GameMaster.Instance.Inventory.ClaimRewards(requirements, CachedSingleton<CameraController>.Instance.cam.WorldToScreenPoint(Center));

        // claim server side collect all goods
        CollectAllProductionsOnServer(wasBoosted);
    }

    #endregion handling current construction and production

    #region production UI


    /// <summary>
    /// The residence never gets the WORKING animator flag, but its production child and smoke are
    /// still toggled. The smoke is parented under the model, so replacing the model destroys it;
    /// Unity's null comparison then lets it be rebuilt under the new model's anchor.
    /// </summary>
    private void SetWorkingFX(bool flag)
    {
        if (animator != null && ServerData.asset_id != "residence")
        {
            animator.SetBool("WORKING", flag);
        }

        Transform propellerTransform = transform.Find("mdl/PRODUCTION");
        if (propellerTransform != null)
        {
            propellerTransform.gameObject.SetActive(flag);
        }

        // enable, initialize smoke
        if (flag && smokeFX == null)
        {

            Transform smokeAnchor = transform.Find("mdl/ANCHORS/SMOKE");
            if (smokeAnchor != null)
            {
                GameObject smoke = UnityEngine.Object.Instantiate(GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<GameObject>("pref_fx_smokeIndustrial"));
                smoke.transform.parent = smokeAnchor;
                smoke.transform.localPosition = Vector3.zero;
                smoke.transform.localRotation = Quaternion.identity;
                smokeFX = smoke.GetComponentInChildren<ParticleSystem>();
            }
        }

        if (smokeFX != null)
        {
            ParticleSystem.EmissionModule module = smokeFX.emission;
            // Only emission is switched, so particles already emitted finish their lifetime.
            module.enabled = flag;
        }
    }

    #endregion

    #region local auto update
    /// <summary>
    /// A successful response replaces the whole queue and collectable list through
    /// LoadProcessesFromServer; on failure nothing is changed here.
    /// </summary>
    public void FetchProcessesFromServer()
    {
        ServerRequest<List<ProcessServerData>> processRequest = new ServerRequest<List<ProcessServerData>>("gamestate/buildings/" + ServerData.id + "/process");
        processRequest.subkey = ServerData.id.ToString();
        processRequest.positiveAction = (List<ProcessServerData> processes) =>
        {
            LoadProcessesFromServer(processes);
        };
        processRequest.Send();
    }


    private int GetHardCurrencyCost(int level)
    {
        // Converts the build time of the given level into a boost price through the helper.
        return GermanTownHelper.GetBoostCostForProduction(BalancingData.levels[level].actions["build"].time);
    }

    public void ResyncWithServer(bool reinitializeBuilding = true)
    {
        StartCoroutine(ResyncBuildingDataCo(reinitializeBuilding));
    }

    /// <summary>
    /// Waits for the building record. With reinitialisation it runs Init with no process list, so
    /// the queue survives; either way, the working effects are refreshed afterwards.
    /// </summary>
    private IEnumerator ResyncBuildingDataCo(bool reinitializeBuilding = true)
    {

        ServerResponse buildingResponse = new ServerResponse(this, "gamestate/buildings/" + ServerData.id);
        yield return buildingResponse.coroutine;
        BuildingServerData building = ServerController.DeserializeData<BuildingServerData>(buildingResponse.dataResponse, "placed_object");

        if (reinitializeBuilding)
        {
            Init(building, BalancingData);
        }

        UpdateAnimation();
    }

    void Update()
    {
        // we check if it is under construction (as the animator is attached this queue)
        if (IsUnderConstruction && GameMaster.Instance.ServerController.IsAtOwnPlayer)
        {
            if (ConstructionProcess != null)
                ConstructionProcess.Update();
            else
            {
                Debug.LogWarning("Construction process not found");
                ResyncWithServer();
            }
        }
        else // handle consumer productions
        {
            ProductionProcess currentProduction = GetCurrentProduction();
            if (currentProduction != null)
                currentProduction.Update();

            if (mayorSlotProcessToUpdate != null)
            {
                mayorSlotProcessToUpdate.Update();
            }
        }
    }

    #endregion

    #region collectables
    /// <summary>
    /// A fresh collectable prefab is created for each reward; without EARN requirements it stays
    /// uninitialised and off the panel but is still returned.
    /// </summary>
    Collectable SpawnItem(Producable good)
    {
        GameObject pref = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<GameObject>("pref_Collectable");
        GameObject instance = Instantiate(pref);
        Collectable collectable = instance.GetComponent<Collectable>();
        if (good.actions != null && good.actions.ContainsKey("EARN"))
        {
            collectable.Init(good.asset_id, good.actions["EARN"], this);
            collectablePanel.Add(collectable);
        }
        else
        {
            Debug.LogError("Collectable " + good.asset_id + " has no earn requirements");
        }
        return collectable;
    }
    /// <summary>
    /// Collects and removes at most one automated collectable, the first one in the list.
    /// </summary>
    public void CollectMayorSlotCollectable()
    {
        Collectable colToCollect = null;
        foreach (var col in collectables)
        {
            if (col.IsAutomatedProductionCollectable)
            {
                col.CollectItem();
                colToCollect = col;
                break;
            }
        }
        if (colToCollect != null)
        {
            collectables.Remove(colToCollect);
        }
        else if (!collectables.Contains(colToCollect))
        {
            Debug.LogWarning("Tried to remove mayor slot collectable, but collectable wos not found in " + BalancingData.Asset_id);
        }
        else
        {
            Debug.LogError("Could not collect Mayor Slot!");
        }
    }

    public void CollectAllGoods(bool wasBoosted = false, bool collectOnlyLocal = false)
    {
        if (collectables.Count > 0)
        {
            if (animator != null)
            {
                animator.SetTrigger("TAPPED");
            }

            // Checked before the client collect, which clears the list.
            if (collectables.Count == 1 && collectables[0].IsAutomatedProductionCollectable)
            {
                // A lone automated collectable is collected on the client only, with no collect
                // request.
                collectOnlyLocal = true;
            }

            // Returns false when storage is too small; the collectables then stay listed for a
            // later tap.
            bool collected = ClientCollectAllGoods();

            // A collect refused for storage is not sent; a paid boost is.
            if (!collectOnlyLocal && (collected || wasBoosted))
                CollectAllProductionsOnServer(wasBoosted);
        }
    }

    /// <summary>
    /// A dry run over every collectable first checks that all inventory-visible rewards fit. With
    /// capacity 50 and 40 stored, 10 remain, so rewards of 6 and 5 fail on the second one and
    /// nothing is collected. Only when everything fits are items collected; when visiting, each
    /// item costs one visit action.
    /// </summary>
    private bool ClientCollectAllGoods()
    {
        int remainingCapacity = GameMaster.Instance.Inventory["capacity"] - GameMaster.Instance.Inventory.StorageCount;

        foreach (Collectable col in collectables)
        {
            if (col != null)
            {
                bool canStoreItem = true;
                foreach (BalancingRequirement eReq in col.EarnRequirements)
                {
                    BalancingAsset asset;
                    if (GameMaster.Instance.Balancing.asset_ids.TryGetValue(eReq.reference, out asset))
                    {
                        if (asset.visible_in_inventory)
                        {
                            if (eReq.amount > remainingCapacity)
                            {
                                canStoreItem = false;
                                break;
                            }
                            else
                            {
                                remainingCapacity -= eReq.amount;
                            }
                        }
                    }
                }
                if (!canStoreItem)
                {
                    // The storage-full dialogue is opened through Invoke after 0.01 s rather than
                    // inside this call.
                    Invoke("ShowStorageFullDialog", 0.01f);
                    return false;
                }
            }
        }

        foreach (var col in collectables)
        {
            if (col != null)
            {
                if (!GameMaster.Instance.ServerController.IsAtOwnPlayer)
                {
                    if (Singleton<GUIController>.Instance.frames.visitPlayerGUI.ActionsLeftCount > 0)
                        Singleton<GUIController>.Instance.frames.visitPlayerGUI.ActionsLeftCount--;
                    else
                        continue;
                }
                col.CollectItem();
            }
            else
            {
                Debug.LogError("Collectable is null");
            }
        }

        collectables.Clear();
        return true;
    }

    void ShowStorageFullDialog()
    {
        GameMaster.Instance.Inventory.ShowStorageFullDialog();
    }

    /// <summary>
    /// Posts the building id to the boost or collect endpoint; for the residence, a success also
    /// refetches its processes. On failure a boost refunds lastPayedBoostCost, and then building
    /// data and processes are both reloaded.
    /// </summary>
    public void CollectAllProductionsOnServer(bool wasBoosted)
    {
        WWWForm form = new WWWForm();
        form.AddField("building_id", ServerData.id);

        ServerRequest request;
        if (wasBoosted)
        {
            request = new ServerRequest("gamestate/buildings/boost");
        }
        else
        {
            request = new ServerRequest("gamestate/buildings/collect");
        }

        request.form = form;

        if (BalancingData.Asset_id == "residence")
        {
            request.positiveAction = () =>
            {
                FetchProcessesFromServer();
            };
        }

        request.negativeAction += (ServerResponse x) =>
        {
            Debug.LogWarning("Productions could not be collected on server. ");
            if (wasBoosted)
            {
                Debug.LogError("Readding " + this.lastPayedBoostCost + " hard currency to inventory");
                GameMaster.Instance.Inventory.Add(new BalancingRequirement() { amount = this.lastPayedBoostCost, reference = "hard" });
            }

            ResyncWithServer(false);
            FetchProcessesFromServer();
        };

        request.Send();
    }
    #endregion

    #region tap building 
    /// <summary>
    /// Acts only when input allows taps, no construction placement is in progress and the handler
    /// is interactable. Goods are always collected first. Then a constructing building is claimed
    /// or shows the construction menu; production and event buildings open the production window,
    /// special buildings their own window, and other categories nothing more.
    /// </summary>
    public void Tapped()
    {
        if (GameMaster.Instance.InputManager.CanTap() && !GameMaster.Instance.ConstructionManager.IsConstructing && HoldDownHandler.interactable)
        {
            if (OnBuildingTapped != null)
            {
                OnBuildingTapped();
            }
            CachedSingleton<CameraController>.Instance.AnimateTo(Center);

            if (animator != null)
            {
                animator.SetTrigger("TAPPED");
            }

            CollectAllGoods();

            if (IsUnderConstruction)
            {
                if (ConstructionClaimable)
                {
                    ClaimConstructionFinished();
                }
                else
                {
                    Singleton<GUIController>.Instance.frames.constructionMenu.Open(this);
                }
            }
            else
            {
                if (BalancingData.category == GlobalNames.Buildings.Category.production_buildings.ToString() || BalancingData.category == GlobalNames.Buildings.Category.event_buildings.ToString())
                {
                    Singleton<GUIController>.Instance.frames.buildingProductionWindow.Open(this);
                    Messenger.Broadcast("buildingOpened_" + BalancingData.Asset_id);
                }
                else if (BalancingData.category == GlobalNames.Buildings.Category.special_buildings.ToString())
                {
                    OpenSpecialBuildingWindow(BalancingData.Asset_id);
                }
            }
        }
    }

    /// <summary>
    /// Unlike Tapped, this ignores construction mode and handler interactability and always opens
    /// the context menu once taps are allowed.
    /// </summary>
    private void LongTapped()
    {
        if (GameMaster.Instance.InputManager.CanTap())
        {
            CachedSingleton<CameraController>.Instance.AnimateTo(Center);

            Singleton<GUIController>.Instance.frames.buildingContextMenu.Open(this);
        }
    }

    /// <summary>
    /// The church opens no window but still counts as opened and broadcasts; unknown ids broadcast
    /// nothing.
    /// </summary>
    private void OpenSpecialBuildingWindow(string assetID)
    {
        bool buildingOpened = true;
        switch (assetID)
        {
            case "storage":
                Singleton<GUIController>.Instance.frames.storageWindow.Open(this);
                break;
            case "town_hall":
                Singleton<GUIController>.Instance.frames.townhallWindow.Open(this);
                break;
            case "residence":
                Singleton<GUIController>.Instance.frames.residenceWindow.Open(this);
                break;
            case "guildhall":
                Singleton<GUIController>.Instance.frames.guildWindow.Show();
                break;
            case "church":
                break;
            default:
                buildingOpened = false;
                break;
        }
        if (buildingOpened)
        {
            Messenger.Broadcast("buildingOpened_" + assetID);
        }
    }
    #endregion

    public bool CanBeMoved()
    {
        // Special buildings stay fixed unless they are the residence or the guildhall; every other
        // category can move.
        if (BalancingData.category == GlobalNames.Buildings.Category.special_buildings.ToString()
           && BalancingData.Asset_id != "residence"
           && BalancingData.Asset_id != "guildhall")
        {
            return false;
        }
        return true;

    }

    /// <summary>
    /// Leaves the effects untouched while constructing; otherwise the working effects run exactly
    /// while the queue holds a process.
    /// </summary>
    public void UpdateAnimation()
    {
        if (IsUnderConstruction)
            return;

        if (ProductionQueue.Count == 0)
        {
            SetWorkingFX(false);
        }
        else
        {
            SetWorkingFX(true);
        }
    }

    private void OnApplicationQuit()
    {
        applicationIsQuitting = true;
    }

    /// <summary>
    /// Floating elements are destroyed only outside shutdown; the panel reference is dropped
    /// without destroying the panel itself.
    /// </summary>
    private void OnDestroy()
    {
        if (!applicationIsQuitting)
        {
            for (int i = floatingElements.Count - 1; i >= 0; i--)
            {
                if (floatingElements[i] != null)
                {
                    Destroy(floatingElements[i].gameObject);
                }
            }

            colPanel = null;
            if (floatingElements != null)
            {
                floatingElements.Clear();
            }
        }
    }
}
