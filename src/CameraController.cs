using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Moves the village camera: finger pans drag the ground under the finger, pinches zoom, and
/// AnimateTo glides to a point. The camera keeps the view it has at Awake and looks at a focus
/// point on the ground, which stays within the grid (halfGridDimension, set by GridController).
/// </summary>
public class CameraController : MonoBehaviour
{
    public static CameraController Instance;

    public Camera cam;

    /// <summary>
    /// Half the grid size in tiles; the focus point stays within -half..half on x and z.
    /// </summary>
    public Vector3 halfGridDimension;

    /// <summary>
    /// False blocks the player's pans and pinches (the tutorial); AnimateTo still works.
    /// </summary>
    public bool IsMoveable = true;

    /// <summary>
    /// Zoom as a factor on the start view: the orthographic size, or the distance of a perspective
    /// camera from its focus point.
    /// </summary>
    public float minZoom = 0.5f;
    public float maxZoom = 1.5f;

    public float defaultAnimationTime = 0.5f;

    /// <summary>
    /// World units per second that the camera scrolls while a finger is held at the screen edge
    /// during construction; the edge is this fraction of the screen height.
    /// </summary>
    public float edgeScrollSpeed = 10f;
    public float edgeSize = 0.1f;

    public event Action OnCameraMoved;

    Vector3 focus;
    Vector3 startFocus;
    Vector3 viewOffset;
    float startOrthographicSize;
    float zoom = 1f;
    bool isPanning;
    int animationId;

    void Awake()
    {
        Instance = this;

        // The focus is where the camera's view meets the ground (y = 0).
        Vector3 position = cam.transform.position;
        Vector3 forward = cam.transform.rotation * Vector3.forward;
        if (forward.y < -0.01f)
        {
            startFocus = position + forward * (-position.y / forward.y);
        }
        else
        {
            startFocus = new Vector3(position.x, 0, position.z);
        }
        viewOffset = position - startFocus;
        startOrthographicSize = cam.orthographicSize;
        focus = startFocus;
    }

    bool CanMove()
    {
        return IsMoveable && !GameMaster.Instance.ConstructionManager.IsConstructing;
    }

    #region input

    public void HandlePanStarted()
    {
        // Pans are ignored while a building is being placed or moved; the finger moves the building.
        isPanning = CanMove();
        if (isPanning)
        {
            animationId++;
        }
    }

    /// <summary>
    /// Moves the camera so that the ground point under the finger follows the finger.
    /// </summary>
    public void HandlePan(Vector2 screenPosition, Vector2 screenDelta)
    {
        if (!isPanning || !CanMove())
            return;

        Vector3 current;
        Vector3 previous;
        if (GetGroundPoint(screenPosition, out current) && GetGroundPoint(screenPosition - screenDelta, out previous))
        {
            focus += previous - current;
            ApplyView();
        }
    }

    public void HandlePanCompleted()
    {
        isPanning = false;
    }

    /// <summary>
    /// A positive delta zooms in, e.g. 0.1 makes the view 10% closer.
    /// </summary>
    public void HandlePinch(float delta)
    {
        if (!IsMoveable)
            return;

        animationId++;
        zoom = Mathf.Clamp(zoom * (1f - delta), minZoom, maxZoom);
        ApplyView();
    }

    public void HandlePinchCompleted()
    {
        // The zoom is applied on each pinch step, so nothing is left to finish.
    }

    /// <summary>
    /// While a building is being placed or moved, a finger held at a screen edge scrolls the camera
    /// that way, and the building follows the finger.
    /// </summary>
    public void HandleFingerHeldSet(Vector2 screenPosition, Vector2 lastScreenPosition)
    {
        if (!IsMoveable || !GameMaster.Instance.ConstructionManager.IsConstructing)
            return;

        float edge = Screen.height * edgeSize;
        float x = screenPosition.x < edge ? -1 : (screenPosition.x > Screen.width - edge ? 1 : 0);
        float y = screenPosition.y < edge ? -1 : (screenPosition.y > Screen.height - edge ? 1 : 0);
        if (x == 0 && y == 0)
            return;

        // Screen right and screen up, laid flat on the ground.
        Vector3 right = cam.transform.rotation * Vector3.right;
        Vector3 up = cam.transform.rotation * Vector3.up + cam.transform.rotation * Vector3.forward;
        right.y = 0;
        up.y = 0;

        focus += (right.normalized * x + up.normalized * y) * edgeScrollSpeed * Time.deltaTime;
        ApplyView();
        GameMaster.Instance.ConstructionManager.HandlePan(screenPosition, Vector2.zero);
    }

    #endregion

    /// <summary>
    /// Glides the camera until it looks at target (on the ground below it).
    /// </summary>
    public void AnimateTo(Vector3 target, float duration = -1f)
    {
        if (duration < 0)
            duration = defaultAnimationTime;

        animationId++;
        StartCoroutine(AnimateToCo(new Vector3(target.x, 0, target.z), duration, animationId));
    }

    IEnumerator AnimateToCo(Vector3 target, float duration, int id)
    {
        Vector3 start = focus;
        float time = 0f;
        // A newer animation, pan or pinch changes animationId and ends this one.
        while (time < duration && id == animationId)
        {
            time += Time.deltaTime;
            focus = Vector3.Lerp(start, target, time / duration);
            ApplyView();
            yield return null;
        }
        if (id == animationId)
        {
            focus = target;
            ApplyView();
        }
    }

    /// <summary>
    /// Back to the view of the start, e.g. after a village has been loaded.
    /// </summary>
    public void Reset()
    {
        animationId++;
        isPanning = false;
        focus = startFocus;
        zoom = 1f;
        ApplyView();
    }

    bool GetGroundPoint(Vector2 screenPosition, out Vector3 point)
    {
        Ray ray = cam.ScreenPointToRay(screenPosition);
        Plane ground = new Plane(Vector3.up, Vector3.zero);
        float distance;
        if (ground.Raycast(ray, out distance))
        {
            point = ray.GetPoint(distance);
            return true;
        }
        point = Vector3.zero;
        return false;
    }

    void ApplyView()
    {
        focus = new Vector3(
            Mathf.Clamp(focus.x, -halfGridDimension.x, halfGridDimension.x),
            0,
            Mathf.Clamp(focus.z, -halfGridDimension.z, halfGridDimension.z));

        if (cam.orthographic)
        {
            cam.orthographicSize = startOrthographicSize * zoom;
            cam.transform.position = focus + viewOffset;
        }
        else
        {
            cam.transform.position = focus + viewOffset * zoom;
        }

        if (OnCameraMoved != null)
        {
            OnCameraMoved();
        }
    }
}
