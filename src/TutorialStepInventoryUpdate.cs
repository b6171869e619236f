/*
 * Makes a tutorial step that completes on the first relative inventory update message for assetID,
 * whatever the amount. It unsubscribes before completing, so later updates are ignored.
 */
using UnityEngine;

public class TutorialStepInventoryUpdate : TutorialStep {
	
	public string assetID;
	
	public override void StartStep()
	{
		base.StartStep();
		Messenger.AddListener<string, int>("inventoryRelativeUpdate_" + assetID, InventoryUpdated);
	}
	
	void InventoryUpdated (string id, int amount)
	{
		Messenger.RemoveListener<string, int>("inventoryRelativeUpdate_" + assetID, InventoryUpdated);
		CompleteStep();
	}

	public override void CompleteStep()
	{
		base.CompleteStep();
	}
	
}
