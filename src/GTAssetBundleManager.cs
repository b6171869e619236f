/*
 * Downloads one asset bundle through Unity's versioned cache and reports progress and online or
 * offline state over Messenger. It also serves typed assets out of the loaded bundle.
 * DownloadAndCache must finish successfully before GetResourceForAssetID or GetGuildIconForLevel
 * can return anything, since both read the shared bundle field. In the editor with
 * useLocalAssetBundles set, no download happens and bundle stays as it was. OnDisable unloads the
 * bundle but leaves assets already loaded from it in memory.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;

public class GTAssetBundleManager : MonoBehaviour
{
    /// <summary>
    /// When true in the editor, DownloadAndCache returns at once. ServerResponse also treats this
    /// flag like a loaded bundle when it decides on the lottery notification.
    /// </summary>
    public bool useLocalAssetBundles;
    /// <summary>
    /// Only honoured in a debug editor session, and it wipes Unity's whole bundle cache, not just
    /// this bundle's entry.
    /// </summary>
    public bool forceDeleteCachedAssetBundle;

    [HideInInspector]
    public AssetBundle bundle;

    /// <summary>
    /// Coroutine, so run it with StartCoroutine. The version together with the url forms the cache
    /// key: raising the version forces a fresh download, while an unchanged version is served from
    /// the cache.
    /// </summary>
    public IEnumerator DownloadAndCache(string url, uint version)
    {

        if (Application.isEditor && useLocalAssetBundles) {

            yield break;
        }

        // Caching calls made before the cache system is ready are not reliable, so this waits
        // frame by frame.
        while (!Caching.ready)
            yield return null;

        // Unload(true) also destroys assets loaded from the old bundle, so references obtained
        // earlier through GetResourceForAssetID become invalid here.
        if (bundle != null)
            bundle.Unload(true);

        if (Application.isEditor && Debug.isDebugBuild && this.forceDeleteCachedAssetBundle) {
            var success = Caching.ClearCache();

            if (success) 
                Debug.Log("Force cleared cache");
            else 
                Debug.LogError("Could not force clear cache");
        }

        // A CRC of 0 skips the checksum check. The request is disposed when the using block ends,
        // after GetContent has taken the bundle.
        using (UnityWebRequest request = UnityWebRequest.GetAssetBundle(url, version, 0)) {

            Debug.Log(string.Format("url: {0}, version: {1}, isCached: {2}", 
                                    url, 
                                    version, 
                                    Caching.IsVersionCached(url, (int)version)));


            // Listeners get a start event, then progress values in the 0..1 range, then a finished
            // event whatever the outcome.
            Messenger.Broadcast("loadingAssetBundleStarted");
            Messenger.Broadcast("loadingAssetBundleProgress", "Download Asset Bundle", request.downloadProgress);

            yield return request.SendWebRequest();

            while (!request.isDone) 
            {
                Messenger.Broadcast("loadingAssetBundleProgress", "Download Asset Bundle", request.downloadProgress);
                yield return null;
            }

            Messenger.Broadcast("loadingAssetBundleFinished");

            // An empty error string marks success. On failure the offline notification carries the
            // error text to listeners.
            if (string.IsNullOrEmpty(request.error)) 
            {
                Messenger.Broadcast("online_notification");

                bundle = DownloadHandlerAssetBundle.GetContent(request);

                if (bundle == null) 
                {
                    Debug.LogError("Asset bundle is null");
                }
            }
            else 
            {
                Messenger.Broadcast("offline_notification", request.error);
                Debug.LogError(request.error);
            }
        }
    }

    public Sprite GetGuildIconForLevel(int level)
    {
        // Level 3 maps to the asset name spr_neighbourhood_3. A missing bundle or asset yields
        // null.
        return GetResourceForAssetID<Sprite>("spr_neighbourhood_" + level);

    }

    /// <summary>
    /// Unload(false) frees the bundle data but keeps sprites and other objects already loaded from
    /// it alive.
    /// </summary>
    void OnDisable()
    {
        if (bundle != null)
        {
            bundle.Unload(false);
        }

    }

    /// <summary>
    /// Returns null and logs an error both when no bundle is loaded and when the bundle has no
    /// asset of that name and type, so callers must null-check the result.
    /// </summary>
    public T GetResourceForAssetID<T>(string name) where T : UnityEngine.Object
    {
        if (bundle != null)
        {
             T resource = bundle.LoadAsset<T>(name);

            if (resource != null) 
            {
                return resource;
            }
            else 
            {
                Debug.LogError("Could not find " + name + " in asset bundle");
                return null;
            }

        }
        else 
        {
            Debug.LogError("Could not find asset bundle (requested asset: " + name + ")");
            return null;
        }
    }
}
