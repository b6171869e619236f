/*
 * Opens a context drawer for a placed building with move and remove buttons, unless construction
 * mode is active. Open picks the visible buttons and removal cost from the building's
 * current-level balancing and stores the building for the handlers set up in Awake. It shows the
 * drawer only when moving is allowed or a removal cost was found.
 */
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
//this class is a child of GUIFrame is spans the window and blocks the background of the game...

public class GUIFrameDrawerBuildingContext : GUIFrameDrawer
{
	public Button MoveButton;
    public Button RemoveButton;
	public Text RemoveCostText;
	public Image RemoveCostImage;
	public GameObject RemoveCostPanel;

	private BuildingController curBuilding;

	public override void Awake ()
	{
		// Both handlers act on curBuilding as last stored by Open; move starts moving before
		// closing, and remove closes before deconstructing.
		MoveButton.onClick.AddListener (delegate {
			GameMaster.Instance.ConstructionManager.StartMoving(curBuilding);
			Singleton<GUIController>.Instance.HideCurrentFrame ();
		});

		RemoveButton.onClick.AddListener (delegate {
			Singleton<GUIController>.Instance.HideCurrentFrame ();
			curBuilding.Deconstruct ();
		});

		base.Awake ();
	}

	public void Open (BuildingController building)
	{
		if(GameMaster.Instance.ConstructionManager.IsConstructing){
			return;
		}

		bool canBeMoved = building.CanBeMoved ();

		bool hasRemoveCost = false; 
		MoveButton.gameObject.SetActive (canBeMoved);

		BalancingAction destroyAction;
		if (building.BalancingData.levels[building.Level].actions.TryGetValue("destroy",out destroyAction)) {
			RemoveButton.gameObject.SetActive (true);

			RemoveCostPanel.SetActive(false);

			List<BalancingRequirement> costs;
			if (destroyAction.req.TryGetValue ("GIVE", out costs)) {
				foreach (var cost in costs) {
					// Only the first soft or hard GIVE requirement is shown; other references set
					// neither the cost nor hasRemoveCost.
					if(cost.reference == "soft" || cost.reference == "hard"){
						hasRemoveCost = true;

						RemoveCostPanel.SetActive(true);
						RemoveCostText.text = cost.amount.ToString("N0");
						RemoveCostImage.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite> ("spr_" + cost.reference);
						break;
					}
				}
			}
		} else {
			RemoveCostPanel.SetActive(false);
			RemoveButton.gameObject.SetActive (false);
		}
		
		// A building that cannot be moved and has no soft or hard removal cost opens nothing, even
		// if its remove button was enabled.
		if (canBeMoved || hasRemoveCost) {
			curBuilding = building;
			
			//highlight
			if (curBuilding.IsObstacle()) {
				GameMaster.Instance.ConstructionManager.HighlightBuilding (curBuilding, true);
			}
			
			base.Show ();
		}
	}

	public override void Hide ()
	{
		if (!GameMaster.Instance.ConstructionManager.IsConstructing) {
			GameMaster.Instance.ConstructionManager.indicator.gameObject.SetActive (false);
		}

		base.Hide ();
	}
}
