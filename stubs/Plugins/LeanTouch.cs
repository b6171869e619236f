// Stand-in for the old LeanTouch (namespace Lean): finger events that the host or tests raise in place of a touch screen.
using System;
using UnityEngine;

namespace Lean
{
    public class LeanFinger
    {
        public int Index;
        public Vector2 StartScreenPosition;
        public Vector2 LastScreenPosition;
        public Vector2 ScreenPosition;

        public LeanFinger(int index, Vector2 screenPosition)
        {
            Index = index;
            StartScreenPosition = LastScreenPosition = ScreenPosition = screenPosition;
        }

        public Vector2 DeltaScreenPosition { get { return ScreenPosition - LastScreenPosition; } }

        public float TotalDeltaMagnitude { get { return (ScreenPosition - StartScreenPosition).magnitude; } }

        public Ray GetRay(Camera camera = null)
        {
            if (camera == null)
                camera = Camera.main;
            return camera.ScreenPointToRay(ScreenPosition);
        }
    }

    public static class LeanTouch
    {
        public static event Action<LeanFinger> OnFingerDown;
        public static event Action<LeanFinger> OnFingerDrag;
        public static event Action<LeanFinger> OnFingerUp;
        public static event Action<LeanFinger> OnFingerTap;
        public static event Action<LeanFinger> OnFingerHeldSet;
        public static event Action<float> OnPinch;

        // True while the pointer is over the GUI; set by whoever simulates input.
        public static bool GuiInUse;

        // A fresh start drops the handlers of the objects of an earlier start.
        public static void Reset()
        {
            OnFingerDown = OnFingerDrag = OnFingerUp = OnFingerTap = OnFingerHeldSet = null;
            OnPinch = null;
            GuiInUse = false;
        }

        public static void RaiseFingerDown(LeanFinger finger) { if (OnFingerDown != null) OnFingerDown(finger); }

        // Moves the finger to the new position, then reports the drag.
        public static void RaiseFingerDrag(LeanFinger finger, Vector2 screenPosition)
        {
            finger.LastScreenPosition = finger.ScreenPosition;
            finger.ScreenPosition = screenPosition;
            if (OnFingerDrag != null) OnFingerDrag(finger);
        }

        public static void RaiseFingerUp(LeanFinger finger) { if (OnFingerUp != null) OnFingerUp(finger); }
        public static void RaiseFingerTap(LeanFinger finger) { if (OnFingerTap != null) OnFingerTap(finger); }
        public static void RaiseFingerHeldSet(LeanFinger finger) { if (OnFingerHeldSet != null) OnFingerHeldSet(finger); }
        public static void RaisePinch(float scale) { if (OnPinch != null) OnPinch(scale); }
    }
}
