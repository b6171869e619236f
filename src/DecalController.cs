/*
 * Shows or hides a decal's mesh through IsVisible, which keeps the flag and the renderer's enabled
 * state in step; decals start out visible.
 */
using UnityEngine;

public class DecalController : MonoBehaviour {

    public MeshRenderer meshRenderer;

    public bool destroyable = true;

    bool _isVisible;
    public bool IsVisible {
        get
        {
            return _isVisible;
        }
        set
        {
            _isVisible = value;

            meshRenderer.enabled = _isVisible;
        }
    }

	private void Awake()
	{
		meshRenderer = GetComponent<MeshRenderer>();
        IsVisible = true;
	}
}
