/*
 * Loads Unity resources by path and sprites from web URLs, keeping both in one shared static cache
 * keyed by path or URL. Only successful loads are cached, so a failed path is tried again on the
 * next call. Web loads answer at once for empty or cached URLs. Other URLs are downloaded in a
 * coroutine run on the caller's MonoBehaviour, which reports through the positive or negative
 * callback.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using System.Collections.Generic;

public static class ResourceLoader
{
    private static Dictionary<string, object> cache = new Dictionary<string, object>();

    public static T LoadResource<T>(string path, string errorMsg = "Could not load resource with path: ") where T : Object
    {
        T ret;

        if (cache.ContainsKey(path))
        {
            // A cached object of another type becomes null here, which logs both this error and
            // the warning below.
            ret = cache[path] as T;

            if (ret == null)
            {
                Debug.LogError("Failed to load resource from cache: \"" + path + "\"");
            }
        }
        else
        {
            ret = Resources.Load<T>(path);

            if (ret != null)
            {
                cache.Add(path, ret);
            }
        }

        if (ret == null)
        {
            Debug.LogWarning(errorMsg + "\"" + path + "\".");
        }

        return ret;
    }


    public static void LoadWebImage(MonoBehaviour owner, string url, UnityAction<Sprite> positiveAction = null, UnityAction<string> negativeAction = null)
    {
        if (string.IsNullOrEmpty(url))
        {
            if (negativeAction != null)
            {
                negativeAction("Url was empty.");
            }
        }
        else if (cache.ContainsKey(url))
        {
            Sprite result = cache[url] as Sprite;

            if (result == null)
            {
                Debug.LogError("Failed to load resource from cache: \"" + url + "\"");

                if (negativeAction != null)
                {
                    negativeAction(null);
                }
            }
            else if (positiveAction != null)
            {
                positiveAction(result);
            }
        }
        else
        {
            // The coroutine belongs to owner, so it stops if owner's GameObject is destroyed or
            // deactivated, and then neither callback runs.
            owner.StartCoroutine(LoadWebImage(url, positiveAction, negativeAction));
        }
    }

    static IEnumerator LoadWebImage(string url, UnityAction<Sprite> positiveAction, UnityAction<string> negativeAction)
    {
        WWW www = new WWW(url);

        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            // The pivot (0, 0) is the sprite's bottom-left corner.
            Sprite result = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));

            // Two downloads of the same URL can run at once; this check keeps the second one from
            // throwing on a duplicate key.
            if (result != null && !cache.ContainsKey(url))
            {
                cache.Add(url, result);
            }

            if (positiveAction != null)
            {
                positiveAction(result);
            }
        }
        else
        {
            Debug.LogError("WWW error while trying to load sprite from url: " + www.error);

            if (negativeAction != null)
            {
                negativeAction(www.error);
            }
        }
    }
}
