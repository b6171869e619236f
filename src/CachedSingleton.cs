using UnityEngine;

/// <summary>
/// Finds the scene's one T once and caches it until that object is destroyed; null while the scene
/// has none.
/// </summary>
public static class CachedSingleton<T> where T : Object
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Object.FindObjectOfType<T>();
            }
            return instance;
        }
    }
}
