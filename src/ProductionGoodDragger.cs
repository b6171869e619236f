/*
 * Moves a floating icon copy of a good button with the pointer during a drag, then returns it. The
 * button starts it with SynthOnBeginDrag, which lifts it under ForegroundAnchor. Each move also
 * feeds the hold-down handler and the button's scroll logic. At the end, the drop goes to the
 * button before the drag flag clears.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ProductionGoodDragger : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
	public Transform ForegroundAnchor;
	public Image Icon;

	ProductionGoodButton parent;

	Vector3 originalPosition;
	Transform originalParent;

	public GUIHoldDownHandler HoldDownHandler { get; private set; }

	/// <summary>
	/// Must run before any other member; the button calls it from its own Awake.
	/// </summary>
	public void Init() {
		Icon = GetComponent<Image>();
		parent = GetComponentInParent<ProductionGoodButton>();
		HoldDownHandler = GetComponentInParent<GUIHoldDownHandler>();
	}

	public bool IsBeingDragged { get; private set; }

	public void SynthOnBeginDrag(PointerEventData eventData) {
		if(parent.interactable) {
			gameObject.SetActive(true);
			originalPosition = transform.position;
			originalParent = transform.parent;
			// Reparenting under the foreground anchor draws the icon above the list; ResetPosition
			// restores the saved parent and position.
			transform.SetParent(ForegroundAnchor);
			transform.position = eventData.position;
			IsBeingDragged = true;
		}
	}

	public void OnBeginDrag(PointerEventData eventData) {
		parent.OnBeginDrag(eventData);
	}

	public void OnDrag(PointerEventData eventData) {
		if (parent.interactable) {
			transform.position = eventData.position;
			HoldDownHandler.OnDrag(eventData);
			parent.SynthOnDrag(eventData);
		}
	}

	public void OnEndDrag(PointerEventData eventData) {
		parent.SynthOnEndDrag(eventData);
		IsBeingDragged = false;
		parent.OnPointerUp(eventData);
	}

	public void ResetPosition() {
		gameObject.SetActive(false);
		transform.position = originalPosition;
		transform.SetParent(originalParent);
	}

	/// <summary>
	/// An icon re-enabled while still flagged as dragged goes back to its place and loses the flag.
	/// </summary>
	void OnEnable() {
		if(IsBeingDragged) {
			ResetPosition();
			IsBeingDragged = false;
		}
	}
}
