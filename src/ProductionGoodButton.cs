/*
 * A list button for a producible good that doubles as a drag source. Dragging it either carries a
 * floating icon toward production slots or, when not interactable, scrolls the surrounding list.
 * On drag start it passes the pointer drag to its child dragger. The dragger then routes move and
 * end events back through SynthOnDrag and SynthOnEndDrag. A drop over the mayor slot or the first
 * production slot hands the good on. A flag derived from the good's give requirements is broadcast
 * at drag start and cleared at drag end.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ProductionGoodButton : Selectable, IEventSystemHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler, IPointerDownHandler {

	public GUIFrameWindowBuildingProduction BuildingContextWindow;

	public ScrollRect Scroll;
	
	public Image GoodImage;
	Producable goodData;
	
	/// <summary>
	/// Setting the good also passes it to the StorageGood component and reloads both icons, so
	/// Awake must have run first.
	/// </summary>
	public Producable GoodData {
		get { return goodData; }
		set {
			goodData = value;
			storageGoodComponent.GoodData = value;
			UpdateDisplay(goodData);
		}
	}
	
	private bool m_interactable = true;
	
	/// <summary>
	/// Hides Selectable.interactable with its own flag mirrored into the Button. The drag code also
	/// toggles the Button alone, so the two can differ during a drag.
	/// </summary>
	public new bool interactable {
		get { return m_interactable; }
		set { 
			m_interactable = value;
			ButtonComponent.interactable = value;
		}
	}
	
	public Button ButtonComponent { get; private set; }
	
	ProductionGoodDragger dragger;
	Image buttonIcon;
	StorageGood storageGoodComponent;
	
	public BasicHoldDownHandler HoldDownHandler {
		get { return dragger.HoldDownHandler; }
	}
	
	protected override void Awake() {
		base.Awake();
		dragger = GetComponentInChildren<ProductionGoodDragger>(true);
		dragger.Init();
		buttonIcon = GoodImage.GetComponent<Image>();
		ButtonComponent = GetComponent<Button>();
		storageGoodComponent = GetComponent<StorageGood>();
	}

	protected override void Start() {
		base.Awake();
		dragger.gameObject.SetActive(false);
	}

	void UpdateDisplay (Producable goodData) {
		buttonIcon.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + goodData.asset_id);
		dragger.Icon.sprite = buttonIcon.sprite;
	}

	public void OnBeginDrag(PointerEventData eventData) {
		if(interactable && ButtonComponent.interactable) {
			// Disabling the button stops further drags starting until the drop is handled in
			// SynthOnEndDrag, or until the slide to the slot ends.
			ButtonComponent.interactable = false;
			// Pointing pointerDrag at the dragger makes the event system send the rest of this
			// drag to it instead of to this button.
			eventData.pointerDrag = dragger.gameObject;
			dragger.SynthOnBeginDrag(eventData);
		}
		// The list gets every drag start, so the same gesture can still scroll it.
		Scroll.OnBeginDrag(eventData);
		isScrolling = true;
		Messenger.Broadcast("PRODUCTDRAGMAYORSLOT", !goodData.CheckGiveRequirements());
	}

	bool isScrolling = false;
	public float slideToSlotAnimationSpeed = 0.15f;

	public void OnDrag(PointerEventData eventData) {
		if(interactable) dragger.OnDrag(eventData);
		else SynthOnDrag(eventData);
	}

	public void SynthOnDrag(PointerEventData eventData) {
		// Scrolling continues only while the pointer stays inside the scroll view; once it leaves,
		// isScrolling stays false for the rest of the drag.
		if(isScrolling && RectTransformUtility.RectangleContainsScreenPoint(Scroll.transform as RectTransform, eventData.position)) {
			Scroll.OnDrag(eventData);
		}
		else {
			isScrolling = false;
			Scroll.OnEndDrag(eventData);
		}
	}

	public void OnEndDrag(PointerEventData eventData) {
		if(interactable) dragger.OnEndDrag(eventData);
		else SynthOnEndDrag(eventData);
	}
	
	public void SynthOnEndDrag(PointerEventData eventData) {
		Messenger.Broadcast("PRODUCTDRAGMAYORSLOT", false);
		// The Button is re-enabled before the drop check so a successful production drop can
		// disable it again for the slide.
		if(interactable && dragger.IsBeingDragged) {
			ButtonComponent.interactable = true;
			CheckSlotHover(eventData);
		}
		if(isScrolling) {
			Scroll.OnEndDrag(eventData);
			isScrolling = false;
		}
	}

	void CheckSlotHover(PointerEventData eventData) {
		ProductionSlot slot;
		if(BuildingContextWindow.MayorSlot.productionSlot.IsOverSlotBounds(eventData)) {
			BuildingContextWindow.MayorSlot.HandleGoodDropped(goodData);
			dragger.ResetPosition();
		}
		else if(BuildingContextWindow.ProductionSlots[0].IsOverSlotBounds(eventData)) {
			// Only the first production slot's bounds are tested, but the slot actually filled is
			// returned through slot.
			if(BuildingContextWindow.TryStartProductionLocally(goodData, out slot, false)) {
				// No new drag may take the icon before its slide ends.
				ButtonComponent.interactable = false;
				var ani = ItemAnimator.CreateStraightAnimation(dragger.gameObject, slot.transform.position, slideToSlotAnimationSpeed, GoEaseType.Linear);
				ani.setOnCompleteHandler((AbstractGoTween tween) => {
					this.dragger.ResetPosition();
					// Restores the Button to the wrapper's current flag, which may have changed
					// during the slide.
					ButtonComponent.interactable = interactable;
					slot.UpdateDisplay(goodData);
				});
				ani.play();
			}
			else dragger.ResetPosition();
		}
		else dragger.ResetPosition();
	}
	
	public override void OnPointerUp(PointerEventData eventData) {
		// The dragger calls this after clearing IsBeingDragged, so the shared description also
		// hides at the end of a drag.
		if(!dragger.IsBeingDragged) {
			Singleton<GUIController>.Instance.frames.goodDescription.Hide();
		}	
	}

	public override void OnPointerDown(PointerEventData eventData) {
	}
}
