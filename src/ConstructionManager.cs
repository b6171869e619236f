/*
 * Drives the drag-to-place flow for both new and moved buildings, and also loads saved buildings
 * into the scene. StartConstruction or StartMoving fills currentBuildingContainer and sets
 * onConstructionActionComplete to either PlaceCurrentBuilding or MoveCurrentBuilding. HandlePan
 * then follows the touch on the ground plane and moves the indicator. HandlePanCompleted snaps the
 * building to its tile and, if the indicator reports every tile valid, runs the chosen action.
 * Setting IsConstructing to false ends the session and destroys any container still held, so a
 * finished placement drops its reference first. Init must run before LoadBuilding, which reads the
 * prefab and balancing table that Init caches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConstructionManager : MonoBehaviour
{
    public Transform BuildingsAnchor;
    GameObject buildingContainerPrefab;

    Dictionary<string, BalancingBuilding> allBuildingsBalancingData;

    bool _isConstructing = false;
    public bool IsConstructing
    {
        get { return _isConstructing; }
        // Only the false branch does any work. It destroys any container still held and clears the
        // balancing entry and the centre tile, so cancelling removes a new building's preview.
        // Setting true only stores the flag.
        set
        {
            _isConstructing = value;
            if (!_isConstructing)
            {
                if (currentBuildingContainer != null)
                {
                    Destroy(currentBuildingContainer.gameObject);
                    currentBuildingContainer = null;
                }

                buildingUnderConstructionBalancing = null;
                currentCenterTile = null;
            }
        }
    }

    public ConstructionIndicator indicator;

    BuildingController currentBuildingContainer;
    BalancingBuilding buildingUnderConstructionBalancing; // glob.balancing.building...

    System.Action onConstructionActionComplete;

    /// <summary>
    /// Added to a building's position before it becomes a grid tile. Together with the +0.5 in
    /// GetDimensionForVec, this maps a position x to floor(x) + 1: x 2.0 gives floor(3.0) = 3, and
    /// x 2.6 gives floor(3.6) = 3.
    /// </summary>
    Vector3 offsetVec = new Vector3(0.5f, 0, 0.5f);

    GridDimension currentCenterTile;

    GridDimension lastCenterTile;

    /// <summary>
    /// Footprint of the building under construction, taken from its balancing dim_x and dim_z and
    /// handed to the indicator.
    /// </summary>
    GridDimension buildingSize;

    /// <summary>
    /// True for a new building, whose preview is discarded when dropped on an invalid spot. False
    /// for a moved building, which stays in hand instead.
    /// </summary>
    bool canDestroyOnInvalidPlacement;

    private void Awake()
    {
        if (GameMaster.Instance != null)
        {
            GameMaster.Instance.ConstructionManager = this;
        }
    }

    /// <summary>
    /// Caches the container prefab and the all_buildings balancing table; LoadBuilding reads both,
    /// so this must run first.
    /// </summary>
    public void Init()
    {
        buildingContainerPrefab = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<GameObject>("pref_BuildingContainer");
        allBuildingsBalancingData = GameMaster.Instance.Balancing.buildings[GlobalNames.Buildings.Category.all_buildings.ToString()];
    }

    public void StartConstruction(BalancingBuilding buildingData, Vector2 screenPos)
    {
        // Ignored while another construction or move is already in progress.
        if (!IsConstructing)
        {
            // Looks the entry up again in the shared balancing tables by category and asset id, so
            // later steps use that entry rather than the object passed in.
            buildingUnderConstructionBalancing = GameMaster.Instance.Balancing.buildings[buildingData.category][buildingData.Asset_id];
            buildingSize = new GridDimension(buildingUnderConstructionBalancing.dim_x, buildingUnderConstructionBalancing.dim_z);
            // Clearing the last tile makes UpdateIndicatorTile treat the first pan's tile as a
            // change and position the indicator.
            lastCenterTile = null;

            indicator.gameObject.SetActive(true);
            indicator.SetDimension(buildingSize);

            // Spawned far off at z = int.MinValue until HandlePan moves it under the touch.
            currentBuildingContainer = Instantiate(GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<GameObject>("pref_BuildingContainer"), new Vector3(0,0, int.MinValue), Quaternion.identity).GetComponent<BuildingController>();
            // Passing the position as the delta makes the earlier point the screen origin. The
            // building then starts on the ground point under the finger, provided both rays hit
            // the ground.
            HandlePan(screenPos, screenPos);

            currentBuildingContainer.Init(buildingData, 1);

            onConstructionActionComplete = PlaceCurrentBuilding;

            // Set last; from here a false value destroys this preview.
            IsConstructing = true;

            canDestroyOnInvalidPlacement = true;
        }
    }

    public void HighlightBuilding(BuildingController building, bool isObstacle)
    {
        if (!IsConstructing)
        {
            indicator.gameObject.SetActive(true);
            indicator.SetDimension(building.Dimension);
            // Uses the same tile mapping as HandlePan, so the highlight sits where a dragged
            // building would snap.
            var centerTile = GameMaster.Instance.Grid.GetDimensionForVec(building.transform.position + offsetVec);
            UpdateIndicatorTile(centerTile);
            indicator.SetHighlightColor(!isObstacle);
        }
    }

    public void StartMoving(BuildingController building)
    {
        if (!IsConstructing)
        {
            // Frees the building's current footprint first, so its own tiles read as free while it
            // is dragged.
            GameMaster.Instance.Grid.SetGridOccupied(building, false);
            // Must come before IsConstructing is set, because HighlightBuilding does nothing while
            // constructing.
            HighlightBuilding(building, false);

            currentBuildingContainer = building;
            currentBuildingContainer.IsBeeingMoved = true;
            onConstructionActionComplete = MoveCurrentBuilding;

            IsConstructing = true;

            canDestroyOnInvalidPlacement = false;
        }
    }

    public BuildingController LoadBuilding(BuildingServerData buildingServerData, List<ProcessServerData> processes = null)
    {
        var newBuilding = Instantiate(buildingContainerPrefab, BuildingsAnchor);

        if (newBuilding == null)
        {
            Debug.LogError("Can't instantiate building " + buildingServerData.asset_id);
            return null;
        }

        var buildingController = newBuilding.GetComponent<BuildingController>();

        string cat = GlobalNames.Buildings.Category.all_buildings.ToString();
        // The category check reads the live balancing, while the lookup below uses the table
        // cached by Init.
        if (GameMaster.Instance.Balancing.buildings.ContainsKey(cat))
        {
            if (allBuildingsBalancingData.ContainsKey(buildingServerData.asset_id))
            {
                buildingController.Init(buildingServerData, allBuildingsBalancingData[buildingServerData.asset_id], processes);
                return buildingController;
            }
            else
            {
                Debug.LogError("Building " + buildingServerData.asset_id + " not found in Balancing for " + cat);
            }
        }
        else
        {
            Debug.LogError("Category " + cat + " not found in Balancing");
        }
        // Reached when either lookup fails; the caller gets null.
        return null;
    }

    public void HandlePan(UnityEngine.Vector2 touchPositionScreen, UnityEngine.Vector2 touchDeltaScreen)
    {
        if (currentBuildingContainer != null)
        {
            // Ground point under the touch, or Vector3.zero when a ray misses the plane.
            var pos = Get3DForScreenPos(touchPositionScreen, touchDeltaScreen);
            currentBuildingContainer.transform.position = pos;

            // Lets the building react to each position change; the same call follows the final
            // snap.
            if (currentBuildingContainer.OnBuildingMoved != null)
            {
                currentBuildingContainer.OnBuildingMoved();
            }

            currentCenterTile = GameMaster.Instance.Grid.GetDimensionForVec(currentBuildingContainer.transform.position + offsetVec);
            UpdateIndicatorTile(currentCenterTile);
            // Re-checked on every pan, so allTilesAreValid reflects the latest tile when the pan
            // ends.
            indicator.ValidateTiles();
        }
    }

    private Vector3 Get3DForScreenPos(Vector2 touchPositionScreen, Vector2 touchDeltaScreen)
    {
        // Horizontal plane through the world origin; the returned point also has y forced to 0.
        var plane = new Plane(Vector3.up, Vector3.zero);

        var ray = Camera.main.ScreenPointToRay(touchPositionScreen);
        var rayPre = Camera.main.ScreenPointToRay(touchPositionScreen - touchDeltaScreen);
        float distance = 0f;
        // Both rays must hit the ground plane; distance ends up from the second ray, the one it is
        // applied to.
        if (plane.Raycast(rayPre, out distance) && plane.Raycast(ray, out distance))
        {
            var hitPoint = ray.GetPoint(distance);
            return new Vector3(hitPoint.x, 0, hitPoint.z);
        }

        return Vector3.zero;
    }

    private void UpdateIndicatorTile(GridDimension position)
    {
        // Only pushes changes, so pan events within the same tile leave the indicator alone.
        if (position != lastCenterTile)
        {
            indicator.SetCenterTile(position);
            lastCenterTile = position;
        }
    }

    internal void HandlePanCompleted()
    {
        // Nothing happens until a pan has set a centre tile, so a move released without any pan
        // stays pending.
        if (currentCenterTile != null)
        {
            // Snaps from the free drag position to the tile's own position.
            currentBuildingContainer.transform.position = currentCenterTile.Position3D();

            if (currentBuildingContainer.OnBuildingMoved != null)
            {
                currentBuildingContainer.OnBuildingMoved();
            }

            if (indicator.allTilesAreValid)
            {
                // Runs PlaceCurrentBuilding or MoveCurrentBuilding, whichever the start method
                // assigned.
                onConstructionActionComplete();

                ConstructionActionComplete();
            }
            else if (canDestroyOnInvalidPlacement)
            {
                // Invalid drop of a new building: reopens the build menu and ends construction,
                // which destroys the preview.
                Singleton<GUIController>.Instance.frames.buildMenuDrawer.ShowWhereLeftOff();
                indicator.gameObject.SetActive(false);
                IsConstructing = false;
            }
        }
    }

    void ConstructionActionComplete()
    {
        // Cleared before IsConstructing goes false, so the setter does not destroy the building
        // just placed or moved.
        currentBuildingContainer = null;

        indicator.gameObject.SetActive(false);
        IsConstructing = false;
    }

    void PlaceCurrentBuilding()
    {
        currentBuildingContainer.Place(currentCenterTile);

        // Unsubscribes itself, leaving the delegate empty until the next start method assigns one.
        onConstructionActionComplete -= PlaceCurrentBuilding;
    }

    void MoveCurrentBuilding()
    {
        // Hands the snapped tile to the building, then unsubscribes as PlaceCurrentBuilding does.
        currentBuildingContainer.Move(currentCenterTile);
        onConstructionActionComplete -= MoveCurrentBuilding;
    }

    
}
