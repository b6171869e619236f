/*
 * Turns LeanTouch finger events into game input: camera panning and pinch zoom, dragging of
 * objects under the finger, and tap down and tap up on colliders in the "Tapable" layer. The
 * handlers are subscribed only while the component is enabled, and Awake registers it with
 * GameMaster and then disables it, so other code must enable it before any input is handled. Drag
 * and pinch state sit in two flags that OnFingerUp resets, and CanTap reports false while either
 * is set. A finger down pushes the chosen ITapable onto a stack, and a later finger up sends
 * OnTapUp to the tapables under the finger.
 */
using Lean;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InputManager : CachedMonoBehaviour
{
    bool _isPinching = false;
    bool _isDragging = false;

    /// <summary>
    /// Set only when a drag starts on an IDragable; cleared when the finger is lifted.
    /// </summary>
    IDragable draggedObject; // Reference to the object that is being dragged
    
    /// <summary>
    /// Raised on every LeanTouch tap, with no GUI or isAtOwnPlayer check.
    /// </summary>
    public event Action GlobalTapped;

    /// <summary>
    /// When false, finger down picks no tapable and finger up sends no OnTapUp, but panning,
    /// dragging and pinching still run.
    /// </summary>
    public bool isAtOwnPlayer = true;

    /// <summary>
    /// Holds what received OnTap on finger down; OnFingerUp raycasts for OnTapUp only while this is
    /// non-empty.
    /// </summary>
    Stack<ITapable> tappedObjects = new Stack<ITapable>();

    public bool IsPinching
    {
        get
        {
            return _isPinching; 
        }
        private set
        {
            _isPinching = value;
        }
    }
    /// <summary>
    /// Unlike IsPinching, the setter is public, so other code can end or start a drag state.
    /// </summary>
    public bool IsDragging
    {
        get
        {
            return _isDragging;
        }
        set
        {
            _isDragging = value;
        }
    }

    /// <summary>
    /// Compared with the finger's TotalDeltaMagnitude in OnFingerDrag, so a touch that stays below
    /// it never starts a pan or a drag.
    /// </summary>
    public float dragThreshold = 50f;   // Finger must have moved at least this much in a single touch for it to be acknowledged as a drag

    /// <summary>
    /// A bit mask, not a layer index: Awake sets it to 1 shifted by the layer's index, so a
    /// "Tapable" layer at index 8 gives 256.
    /// </summary>
    int tapableLayer = -1;

    /// <summary>
    /// These subscriptions must stay paired with the removals in OnDisable, or handlers would run
    /// twice or after the component is disabled.
    /// </summary>
    private void OnEnable()
    {
        // Hook into the LeanTouch events
        LeanTouch.OnFingerDown += OnFingerDown;
        LeanTouch.OnFingerDrag += OnFingerDrag;
        LeanTouch.OnFingerTap += OnFingerTap;
        LeanTouch.OnFingerUp += OnFingerUp;
        LeanTouch.OnPinch += OnPinch;
        LeanTouch.OnFingerHeldSet += OnFingerHeldSet;
    }

    protected override void Awake()
    {
        GameMaster.Instance.InputManager = this;
        tapableLayer = 1 << LayerMask.NameToLayer("Tapable");

        

        base.Awake();
        // Disabling here stops OnEnable from subscribing until other code sets enabled to true.
        enabled = false;

        // Copies the MultiTouchEnabled field into Unity's Input setting once, at startup.
        Input.multiTouchEnabled = MultiTouchEnabled;
    }

    private void OnDisable()
    {
        // Unhook the LeanTouch events
        LeanTouch.OnFingerDown -= OnFingerDown;
        LeanTouch.OnFingerDrag -= OnFingerDrag;
        LeanTouch.OnFingerTap -= OnFingerTap;
        LeanTouch.OnFingerUp -= OnFingerUp;
        LeanTouch.OnPinch -= OnPinch;
        LeanTouch.OnFingerHeldSet -= OnFingerHeldSet;

    }

    /// <summary>
    /// The first event past the threshold starts a camera pan and raycasts once for an IDragable;
    /// every later event pans the camera and the construction manager and forwards the delta to
    /// that object. The first event's delta reaches the dragable but not the camera pan.
    /// </summary>
    void OnFingerDrag(LeanFinger finger) // If finger is dragging something 
    {
        if (LeanTouch.GuiInUse)
            return;

        if (finger.TotalDeltaMagnitude < dragThreshold)
            return;

        if (!IsPinching)
        {
            if (!IsDragging) //Check if the object below the finger is an Draggable
            {
                CachedSingleton<CameraController>.Instance.HandlePanStarted();
                IsDragging = true;
                Ray ray = finger.GetRay(CachedSingleton<CameraController>.Instance.cam);
                RaycastHit hit;

                // Only the nearest hit within 100 units is checked; if it has no IDragable, the
                // gesture is a plain pan.
                if (Physics.Raycast(ray, out hit, 100f, tapableLayer))
                {
                    IDragable dragable = hit.collider.gameObject.GetComponent<IDragable>();

                    // Construction Item drag
                    if (dragable != null)
                    {
                        dragable.OnDrag(finger.DeltaScreenPosition);
                        // Kept so later events keep reaching this object even after the finger
                        // leaves its collider.
                        draggedObject = dragable;
                    }

                }
            }
            else
            {
                // The camera and the construction manager get the same screen position and delta
                // on each event.
                CachedSingleton<CameraController>.Instance.HandlePan(finger.ScreenPosition, finger.DeltaScreenPosition);
                GameMaster.Instance.ConstructionManager.HandlePan(finger.ScreenPosition, finger.DeltaScreenPosition);
                if (draggedObject != null)
                {
                    draggedObject.OnDrag(finger.DeltaScreenPosition);
                }
            }
        }
    }

    /// <summary>
    /// Walks every hit in array order. A holddown handler that is not interactable is skipped, one
    /// on a villager or flower collider wins at once, and otherwise the last qualifying hit wins.
    /// Example: hits [plain ITapable A, holddown B] give B; [holddown on villager V, A] give V
    /// because the loop breaks.
    /// </summary>
    void OnFingerDown(LeanFinger finger) // when a finger touches the screen
    {
        if (LeanTouch.GuiInUse)
            return;

        if (!isAtOwnPlayer) // Check if disabled
        {
            return;
        }

        Ray ray = finger.GetRay(CachedSingleton<CameraController>.Instance.cam);
        ColliderHolddownHandler holddownHandler = null;

        // RaycastAll, not Raycast, so a villager or flower behind another tapable can still take
        // the tap.
        RaycastHit[] hits = Physics.RaycastAll(ray, 100f, tapableLayer);
        if (hits.Length > 0)
        {
            ITapable tapable = null;
            Vector3 hitPoint = Vector3.zero;
            Collider collider = null;
            
            for (int i = 0; i < hits.Length; i++)
            {
                collider = hits[i].collider;
                holddownHandler = collider.GetComponent<ColliderHolddownHandler>();

                // Special treatment for Villagers and Flowers, highest priority hit
                if (holddownHandler != null)
                {
                    // Check if interactable
                    if (!holddownHandler.interactable)
                        continue;

                    if (collider.GetComponent<VillagerController>() != null || collider.GetComponent<FlowerController>() != null)
                    {
                        tapable = holddownHandler;
                        hitPoint = hits[i].point;
                        break;
                    }
                    else
                    {
                        tapable = holddownHandler;
                        hitPoint = hits[i].point;
                    }
                }
                // Universal Tapable Object
                else if (collider.GetComponent<ITapable>() != null)
                {
                    tapable = collider.GetComponent<ITapable>();
                    hitPoint = hits[i].point;
                }
            }

            if (tapable != null)
            {
                tapable.OnTap(hitPoint);
                // Recorded so the next finger up knows a tap is pending.
                tappedObjects.Push(tapable);
            }
        }
    }

    /// <summary>
    /// Pan, drag and pinch end on every lift, before the isAtOwnPlayer check and with no GUI check,
    /// so these states reset even while taps are off.
    /// </summary>
    void OnFingerUp(LeanFinger finger) // when a finger removes from the screen
    {
        CachedSingleton<CameraController>.Instance.HandlePanCompleted();
        IsDragging = false;
        draggedObject = null;
        // Here we Stop dragging
        GameMaster.Instance.ConstructionManager.HandlePanCompleted();

        PinchStopped();


        if (!isAtOwnPlayer) // Check if disabled
        {
            return;
        }

        if (tappedObjects.Count > 0)
        {
            Ray ray = finger.GetRay(CachedSingleton<CameraController>.Instance.cam);

            // OnTapUp goes to every ITapable found on the hit colliders, not only the one pushed
            // on finger down. The stack is emptied only when this ray hits something; a miss
            // leaves it for the next lift.
            RaycastHit[] hits = Physics.RaycastAll(ray, 100f, tapableLayer);
            if (hits.Length > 0)
            {
                ITapable tapable = null;
                Vector3 hitPoint = Vector3.zero;
                Collider collider = null;
                for (int i = 0; i < hits.Length; i++)
                {
                    collider = hits[i].collider;
                    tapable = hits[i].collider.GetComponent<ITapable>();
                    if (tapable != null)
                    {
                        tapable.OnTapUp(hits[i].point);
                    }
                }
                while (tappedObjects.Count > 0)
                {
                    tappedObjects.Pop();
                }
            }
        }
    }

    void OnFingerTap(LeanFinger finger)
    {
        if (GlobalTapped != null)
        {
            GlobalTapped();
        }
    }

    public bool MultiTouchEnabled = true;

    /// <summary>
    /// delta is the pinch scale ratio; the camera gets it shifted so no change is 0: 1.1 gives 0.1
    /// and 0.9 gives -0.1. IsPinching stays true until the finger is lifted.
    /// </summary>
    void OnPinch(float delta)
    {
        if (LeanTouch.GuiInUse)
            return;

        IsPinching = true;
        CachedSingleton<CameraController>.Instance.HandlePinch(-(1f - delta));
    }

    void OnFingerHeldSet(LeanFinger finger)
    {
        CachedSingleton<CameraController>.Instance.HandleFingerHeldSet(finger.ScreenPosition, finger.LastScreenPosition);
    }

    /// <summary>
    /// A scroll-wheel step acts as a pinch that starts, zooms and completes in the same frame, so
    /// it never leaves IsPinching set.
    /// </summary>
    void Update()
    {
        // Mouse Scroll
        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            IsPinching = true;
            CachedSingleton<CameraController>.Instance.HandlePinch(Input.GetAxis("Mouse ScrollWheel"));
            PinchStopped();
        }
    }

    private void PinchStopped()
    {
        CachedSingleton<CameraController>.Instance.HandlePinchCompleted();
        IsPinching = false;
    }

    /// <summary>
    /// Blocks taps while a drag or pinch is active.
    /// </summary>
    public bool CanTap()
    {
        if (IsPinching || IsDragging) return false;

        return true;
    }
}
