/*
 * Feeds taps and drags on a 3D collider into the hold-down logic, ignoring taps during a drag or
 * pinch and drags during a pinch; a release counts as a normal press only inside the collider's
 * world bounds.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class ColliderHolddownHandler : BasicHoldDownHandler, ITapable, IDragable
{
  private Collider assignedCollider;

  protected override void Awake()
  {
    base.Awake();
    this.assignedCollider = GetComponent<Collider>();
  }

  protected override bool IsPositionInComponent(Vector3 position)
  {
    return assignedCollider.bounds.Contains(position);
  }

  public void OnTap(Vector3 tapPosition)
  {
    if (GameMaster.Instance.InputManager.IsDragging || GameMaster.Instance.InputManager.IsPinching)
      return;

    this.OnHoldDown(tapPosition);
  }

  public void OnTapUp(Vector3 tapPosition)
  {
    this.OnHoldUp(tapPosition);
  }

  public override void OnDrag(Vector2 dragDelta)
  {
    if (GameMaster.Instance.InputManager.IsPinching)
      return;

    base.OnDrag(dragDelta);
  }
}
