using UnityEngine;

/// <summary>
/// Base of game behaviours whose Awake and OnEnable are extended by subclasses, which call the
/// base first.
/// </summary>
public class CachedMonoBehaviour : MonoBehaviour
{
    protected virtual void Awake()
    {
    }

    protected virtual void OnEnable()
    {
    }
}
