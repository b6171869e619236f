/*
 * Keeps a UI element over a building on screen. SetTarget records the building and offset, adds
 * the element to the building's floatingElements, subscribes UpdatePosition to camera and building
 * movement, and parents the element under the GUI root. UpdatePosition projects the building's
 * center plus the offset to screen space, and OnDestroy removes both subscriptions.
 */
using UnityEngine;

public class FloatingElement : MonoBehaviour
{
    private BuildingController building;
    private Vector3 offset = Vector3.zero;
    private Camera cam;

    void Awake()
    {
        cam = CachedSingleton<CameraController>.Instance.cam;
    }

    public void SetTarget(BuildingController target, Vector3 offset)
    {
        building = target;

        if (!target.floatingElements.Contains(this))
        {
            target.floatingElements.Add(this);
        }
        else
        {
            Debug.LogWarning("Trying to add floating element twice");
        }
        this.offset = offset;

        CachedSingleton<CameraController>.Instance.OnCameraMoved += UpdatePosition;
        building.OnBuildingMoved += UpdatePosition;

        
        transform.SetParent(Singleton<GUIController>.Instance.transform, false);
        // As the first sibling, the element renders beneath the GUI root's other children.
        transform.SetAsFirstSibling();
        UpdatePosition();
    }

    void UpdatePosition()
    {
        if (building != null)
        {
            transform.position = cam.WorldToScreenPoint(building.Center + offset);
        }
        else
        {
            Debug.LogWarning("Building of floating element is null");
        }
    }

    void OnDestroy() {
        if (CachedSingleton<CameraController>.Instance != null)
            CachedSingleton<CameraController>.Instance.OnCameraMoved -= UpdatePosition;

        if (building != null)
            building.OnBuildingMoved -= UpdatePosition;
    }

}
