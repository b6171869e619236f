/*
 * Connects Unity UI pointer and drag events to the hold-down logic, testing each release against
 * this object's screen rectangle.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GUIHoldDownHandler : BasicHoldDownHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
{
  private Vector2 lastDragPos;

  public override void OnPointerDown(PointerEventData eventData)
  {
    this.OnHoldDown(eventData.position);
  }

  public override void OnPointerUp(PointerEventData eventData)
  {
    this.OnHoldUp(eventData.position);
  }

  protected override bool IsPositionInComponent(Vector3 position)
  {
    return RectTransformUtility.RectangleContainsScreenPoint(this.transform as RectTransform, position);
  }

  public void OnBeginDrag(PointerEventData eventData)
  {
    this.lastDragPos = eventData.position;
  }

  public void OnDrag(PointerEventData eventData)
  {
    // The delta points opposite the movement, but only its summed length is checked; e.g. moves of
    // 30 and 25 pixels add to 55, past the default 50.
    this.OnDrag(lastDragPos - eventData.position);
    this.lastDragPos = eventData.position;
  }

  public void OnEndDrag(PointerEventData eventData)
  { }
}
