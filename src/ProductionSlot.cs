/*
 * Tracks whether a production slot is locked or taken and shows the good icon placed in it.
 * OccupySlot claims a free, unlocked slot and reports success, and ClearSlot frees it. Drop tests
 * use the parent's rectangle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ProductionSlot : MonoBehaviour {
	public Image GoodIcon;
	public Image LockedIcon;

	bool isLocked;

	public bool IsLocked {
		get { return isLocked; }
		set {
			isLocked = value;
			if(LockedIcon!=null)
				LockedIcon.gameObject.SetActive(isLocked);
		}
	}

	public bool IsOccupied { get; private set; }

	RectTransform bounds;
	void Awake() {
		IsLocked = false;
		GoodIcon.gameObject.SetActive(false);
		// A pointer over the parent's area but outside the slot itself still counts as over the
		// slot.
		bounds = transform.parent as RectTransform;
	}

	public bool OccupySlot(Producable good) {
		bool occupied = OccupySlot();
		if(occupied) UpdateDisplay(good);
		return occupied;
	}

	public bool OccupySlot() {
		// Claiming fails without a state change on an occupied or locked slot; locking does not
		// clear an occupant.
		if(IsOccupied || IsLocked) return false;
		IsOccupied = true;
		return true;
	}

	public void UpdateDisplay(Producable good) {
		GoodIcon.gameObject.SetActive(true);
		GoodIcon.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + good.asset_id);
	}

	public void ClearSlot() {
		GoodIcon.gameObject.SetActive(false);
		IsOccupied = false;
	}

	public bool IsOverSlotBounds(PointerEventData eventData) {
		return RectTransformUtility.RectangleContainsScreenPoint(bounds, eventData.position);
	}
}
