using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for press handling: a press becomes a hold after HoldDownTime seconds, and a drag longer
/// than DragThreshold pixels ends the hold.
/// </summary>
public class BasicHoldDownHandler : Selectable
{
  /// <summary>
  /// Time in seconds until a press counts as held down.
  /// </summary>
  public float HoldDownTime = .3f;

  /// <summary>
  /// Pixel amount after which a press counts as dragging.
  /// </summary>
  public float DragThreshold = 50f;

  /// <summary>
  /// Event when the press wasnt held down.
  /// </summary>
  public event Action NormalPress;

  /// <summary>
  /// Event when button is held down.
  /// </summary>
  public event Action HoldDown;

  /// <summary>
  /// Event when button is released after hold down.
  /// </summary>
  public event Action HoldUp;

  /// <summary>
  /// Event when the drag threshold was reached.
  /// </summary>
  public event Action DragThresholdReached;

  protected bool isPressed;
  protected bool isHeldDown;

  protected Vector2 completeDragDelta;

  /// <summary>
  /// CheckHoldDown runs later through Invoke; if the press has been released or force-unpressed by
  /// then, no HoldDown fires. A new press cancels the check of the one before.
  /// </summary>
  public virtual void OnHoldDown(Vector3 pointerPosition)
  {
    this.isPressed = true;

    this.CancelInvoke("CheckHoldDown");
    this.Invoke("CheckHoldDown", this.HoldDownTime);
  }

  public virtual void OnHoldUp(Vector3 pointerPosition)
  {
    // HoldUp is raised on every release, not only after a real hold.
    if (HoldUp != null && this.interactable)
      HoldUp();

    // A normal press needs the release inside the component; subclasses decide that through
    // IsPositionInComponent.
    if (!isHeldDown && isPressed && IsPositionInComponent(pointerPosition))
    {
      if (NormalPress != null && this.interactable)
        NormalPress();
    }

    this.isHeldDown = false;
    this.isPressed = false;
    this.completeDragDelta = Vector2.zero;
  }

  protected virtual bool IsPositionInComponent(Vector3 position)
  {
    return true;
  }

  public virtual void ForceUnpress()
  {
    this.isPressed = false;
  }

  /// <summary>
  /// Releases at Vector3.zero, which usually lies outside the component, so no NormalPress follows
  /// a forced release.
  /// </summary>
  public virtual void ForceHoldUp()
  {
    if (this.isHeldDown)
    {
      this.OnHoldUp(Vector3.zero);
    }
  }

  private void CheckHoldDown()
  {
    if (isPressed)
    {
      this.isHeldDown = true;

      if (this.HoldDown != null && this.interactable)
        this.HoldDown();
    }
  }

  public virtual void OnDrag(Vector2 dragDelta)
  {
    this.completeDragDelta += dragDelta;

    // Drag deltas add up as vectors, so moving back and forth cancels out; e.g. +40 then -30 gives
    // a length of 10.
    if (this.completeDragDelta.magnitude > this.DragThreshold)
    {
      this.ForceHoldUp();

      if (this.DragThresholdReached != null && this.interactable)
        this.DragThresholdReached();
    }
  }
}
