/*
 * Lets a build menu entry be dragged out of its scrolling list to start placing that building,
 * while passing every drag event on to the list so normal scrolling still works. A drag begins by
 * moving the item under a foreground anchor and remembering its offsets. Each drag step either
 * follows the pointer or, once the item rises above the panel, starts construction and ends the
 * drag. Ending the drag returns the item to its original parent. Holding the item shows its
 * description and releasing it hides it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuildMenuItemButton : Button, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
  public BalancingBuilding buildingData;
  public ScrollRect Scroll;
  public RectTransform ParentPanel;
  public BuildingDescription description;
  public float dragThreshold = 30f;

  private bool draggingInside = false;
  private Transform originalParent;
  private Vector3 relativeStartPosition = new Vector3();
  private Vector2 relativeClickPosition = new Vector3();

  protected override void Awake()
  {
    base.Awake();
    // The hold-down handler must be on the same GameObject; its hold events show and hide the
    // building description for this item.
    this.HoldDownHandler = this.GetComponent<GUIHoldDownHandler>();
    this.HoldDownHandler.HoldDown += delegate ()
    {
      this.description.Show(this.buildingData, this.transform);
    };
    this.HoldDownHandler.HoldUp += delegate ()
    {
      this.description.Hide();
    };
  }

  public BasicHoldDownHandler HoldDownHandler { get; private set; }

  public void OnInitializePotentialDrag(PointerEventData eventData)
  {
    this.Scroll.OnInitializePotentialDrag(eventData);
  }

  public void OnBeginDrag(PointerEventData eventData)
  {
    //Only drag single touches
    if (Input.touchCount > 1)
      return;

    // Clears the pressed flag so a pending hold-down check does not fire and a later release is
    // not taken as a normal press.
    this.HoldDownHandler.ForceUnpress();

    if (this.interactable)
    {
      // Both offsets are taken before reparenting: one restores the slot position later, the other
      // keeps the grab point under the pointer while dragging.
      this.relativeStartPosition = base.transform.position - base.transform.parent.position;
      this.relativeClickPosition = new Vector2(base.transform.position.x, base.transform.position.y) - eventData.position;

      this.originalParent = base.transform.parent;
      // Reparenting under the build menu's foreground anchor takes the item out of the list.
      base.transform.SetParent(base.GetComponentInParent<GUIFrameDrawerBuildMenu>().buildItemAnchorForeground);
    }

    this.draggingInside = true;
    this.Scroll.OnBeginDrag(eventData);
  }

  public void OnDrag(PointerEventData eventData)
  {
    RectTransform rectTransform = (RectTransform)base.transform;

    //Start the construction mode
    if (((base.transform.localPosition.y - (rectTransform.rect.height / 2)) > this.ParentPanel.rect.height) && this.interactable)
    {
      this.Instantiate3DBuilding();

      // Raising end-drag here runs OnEndDrag, which puts the item back and ends the scroll drag.
      ExecuteEvents.Execute<IEndDragHandler>(base.gameObject, eventData, ExecuteEvents.endDragHandler);
    }
    //Continue dragging
    else if (this.draggingInside)
    {
      if (this.interactable)
        base.transform.position = eventData.position + this.relativeClickPosition;

      this.Scroll.OnDrag(eventData);
    }
  }

  private void Instantiate3DBuilding()
  {
    this.draggingInside = false;

    GameMaster.Instance.ConstructionManager.StartConstruction(this.buildingData, base.transform.position);
    this.StopDragging();
    GUIController.Instance.HideCurrentFrame();
  }

  public void OnEndDrag(PointerEventData eventData)
  {
    this.StopDragging();
    this.Scroll.OnEndDrag(eventData);
  }

  private void StopDragging()
  {
    this.draggingInside = false;
    // Stays null until a drag has begun while the button was interactable, so no reparenting
    // happens before that.
    if ((this.originalParent != null))
    {
      base.transform.SetParent(this.originalParent);
      base.transform.position = base.transform.parent.position + this.relativeStartPosition;
    }
  }
}
