/*
 * Makes a tutorial step that points a tap arrow at the CollectableAnchor of the first building
 * with BuildingAssetID, then calls SetupFinished. The base SetupFinished completes at once; a
 * subclass can override it to wait for player input before completing.
 */
using UnityEngine;

public class TutorialStepHighlightBuilding : TutorialStep {
	
	public string BuildingAssetID;
	protected BuildingController building;
	
	public override void StartStep ()
	{
		base.StartStep();
		building = GameMaster.Instance.BuildingManager.FindFirstBuildingWithAssetID(BuildingAssetID);
		if(building == null)
		{
			Debug.LogError("Could not find building with asset id \"" + BuildingAssetID + "\" to be highlighted.");
		}
		master.tutorialArrow.ShowArrow(building.CollectableAnchor, TutorialArrowType.TAP);
		SetupFinished();
    }

	protected virtual void SetupFinished()
	{
		CompleteStep();
	}
	
	public override void CompleteStep()
	{
		
		
		base.CompleteStep();
		
	}
}
