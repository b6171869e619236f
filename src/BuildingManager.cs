using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Holds the buildings placed in the village (loaded or newly built) and gives the villagers their
/// goto positions.
/// </summary>
public class BuildingManager : MonoBehaviour
{
    List<BuildingController> buildings = new List<BuildingController>();

    public event Action<BuildingController> BuildingAdded;

    /// <summary>
    /// Counts only buildings that count for the town score (no obstacles, no village square).
    /// </summary>
    public int BuildingCount
    {
        get
        {
            int count = 0;
            foreach (BuildingController building in buildings)
            {
                if (building != null && building.IsCountedAsBuilding())
                {
                    count++;
                }
            }
            return count;
        }
    }

    private void Awake()
    {
        GameMaster.Instance.BuildingManager = this;
    }

    /// <summary>
    /// Adding a building that is already held (an upgrade or a resync) changes nothing.
    /// </summary>
    public void AddBuilding(BuildingController building)
    {
        if (buildings.Contains(building))
        {
            return;
        }

        buildings.Add(building);

        if (GameMaster.Instance.VillagerManager != null)
        {
            GameMaster.Instance.VillagerManager.AddGotoPosition(building);
        }

        if (BuildingAdded != null)
        {
            BuildingAdded(building);
        }
    }

    public void RemoveBuilding(BuildingController building)
    {
        if (buildings.Remove(building) && GameMaster.Instance.VillagerManager != null)
        {
            GameMaster.Instance.VillagerManager.RemoveGotoPosition(building);
        }
    }

    /// <summary>
    /// Looks a building up by its server id; null if none has it.
    /// </summary>
    public BuildingController GetBuilding(int id)
    {
        foreach (BuildingController building in buildings)
        {
            if (building != null && building.ServerData.id == id)
            {
                return building;
            }
        }
        return null;
    }

    public int GetPlacedCount(string assetId)
    {
        return FindBuildingsWithAssetID(assetId).Count;
    }

    /// <summary>
    /// How many of this building the player may have: the placed ones plus the "_token" allowance
    /// left in the inventory (placing one pays a token). 1000 or more means unlimited.
    /// </summary>
    public int GetAvailableCount(string assetId)
    {
        return GetPlacedCount(assetId) + GameMaster.Instance.Inventory[assetId + "_token"];
    }

    public BuildingController FindFirstBuildingWithAssetID(string assetId)
    {
        foreach (BuildingController building in buildings)
        {
            if (building != null && building.BalancingData.Asset_id == assetId)
            {
                return building;
            }
        }
        return null;
    }

    public List<BuildingController> FindBuildingsWithAssetID(string assetId)
    {
        List<BuildingController> result = new List<BuildingController>();
        foreach (BuildingController building in buildings)
        {
            if (building != null && building.BalancingData.Asset_id == assetId)
            {
                result.Add(building);
            }
        }
        return result;
    }

    /// <summary>
    /// Destroys every building, e.g. before another village is loaded; their goto positions go
    /// with them.
    /// </summary>
    public void DestroyAll()
    {
        for (int i = buildings.Count - 1; i >= 0; i--)
        {
            if (buildings[i] != null)
            {
                Destroy(buildings[i].gameObject);
            }
        }
        buildings.Clear();

        if (GameMaster.Instance.VillagerManager != null)
        {
            GameMaster.Instance.VillagerManager.gotoPositions.Clear();
        }
    }
}
