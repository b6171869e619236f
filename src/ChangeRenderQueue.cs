/*
 * Declares a component whose Awake only runs the base class Awake.
 */
using UnityEngine;

public class ChangeRenderQueue : CachedMonoBehaviour {
    
    protected override void Awake()
    {
        base.Awake();
    }
}
