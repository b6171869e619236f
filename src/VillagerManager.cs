/*
 * Keeps the village's wandering villagers and the points they walk between. Init loads the male
 * and female prefabs and must run before any spawn. Buildings register their centres as goto
 * positions, and LoadVillagePopulation spawns one villager per configured number of villager
 * tokens at random offsets around those points.
 */
using UnityEngine;
using System.Collections.Generic;

public class VillagerManager : MonoBehaviour {

    public List<VillagerController> villagers;

    public List<Vector3> gotoPositions = new List<Vector3>();

    private BalancingRange NavMeshOffsetRange;

    private GameObject villagerPrefabMale;
    private GameObject villagerPrefabFemale;

    public void Awake() {
        GameMaster.Instance.VillagerManager = this;

    }

    public void Init() {
        villagerPrefabMale = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<GameObject>("pref_VillagerMale");
        villagerPrefabFemale = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<GameObject>("pref_VillagerFemale");
    }

    public void LoadVillagePopulation() {
        // E.g. 25 tokens at a ratio min of 10 give 25 / 10 = 2 villagers; integer division drops
        // the remainder.
        int villagerAmount = GameMaster.Instance.Inventory["villager_token"] / (int)GameMaster.Instance.Balancing.global["visible_villager_ratio"].min;

        for (int i = 0; i < villagerAmount; i++) {
            Vector3 targetPosition = GetRandomGotoPositionWithOffset();

            SpawnVillager(targetPosition).SetStartStateIdleOrWalk();
        }

        if (gotoPositions.Count > 0)
            GetRandomGotoPositionWithOffset();
    }

    public VillagerController SpawnVillager(Vector3 spawnPosition) {
        // Gender comes from a coin flip and is recorded on the controller.
        bool isMale = Helper.FlipCoin();
        GameObject go = GameObject.Instantiate(isMale ? villagerPrefabMale : villagerPrefabFemale);
        go.transform.Rotate(0, 180, 0);
        go.transform.position = spawnPosition;

        VillagerController controller = go.GetComponent<VillagerController>();
        controller.isMale = isMale;

        villagers.Add(controller);

        return controller;
    }

    internal void DestroyAll() {
        // Destroy takes effect at frame end, so the list is cleared separately afterwards.
        for (int i = villagers.Count - 1; i >= 0; i--) {
            GameObject.Destroy(villagers[i].gameObject);
        }
        villagers.Clear();
    }

    public Vector3 GetRandomGotoPositionWithOffset() {
        // Needs at least one registered position; the integer Range excludes its upper bound, so
        // every index is valid.
        Vector3 position = gotoPositions[Random.Range(0, gotoPositions.Count)];

        if (NavMeshOffsetRange == null) {
            NavMeshOffsetRange = GameMaster.Instance.Balancing.global["villager_navmesh_offset"];
        }
        // Picks a random direction and a radius between the configured min and max on the ground
        // plane; since insideUnitCircle lies within radius 1, the final distance can fall below
        // min.
        Vector2 circleOffset = Random.insideUnitCircle * Random.Range(NavMeshOffsetRange.min, NavMeshOffsetRange.max.Value);

        return position + new Vector3(circleOffset.x, 0, circleOffset.y);
    }

    public void AddGotoPosition(BuildingController buildingController) {
        // Duplicate centres are kept out, so each building weighs equally in the random pick.
        if (!gotoPositions.Contains(buildingController.Center)) {
            gotoPositions.Add(buildingController.Center);
        }

    }

    public void RemoveGotoPosition(BuildingController buildingController) {
        // Obstacle entries are never removed, and only one matching centre is removed.
        if (!buildingController.BalancingData.Asset_id.Contains("obstacle") && gotoPositions.Contains(buildingController.Center)) {
            gotoPositions.Remove(buildingController.Center);
        }
    }
}
