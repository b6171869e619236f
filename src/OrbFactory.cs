/*
 * Spawns a collection orb under the GUI root at a screen position and starts its flight.
 */
using UnityEngine;
using UnityEngine.UI;
public static class OrbFactory {

    /// <summary>
    /// Callers passing a Vector3 lose its z through the implicit Vector2 conversion.
    /// </summary>
    public static void CreateCollectionOrb(BalancingRequirement earn, Vector2 spawnPosition) {
        var orbPrefab = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<GameObject>("pref_CollectionOrb");
        GameObject orb = Object.Instantiate(orbPrefab);
        orb.transform.SetParent(Singleton<GUIController>.Instance.transform, false);
        orb.transform.position = spawnPosition;

        CollectionOrb orbController = orb.GetComponent<CollectionOrb>();
        orbController.Collect(earn);
    }
}
