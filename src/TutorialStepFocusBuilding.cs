/*
 * Makes a tutorial step that moves the camera to the first building with BuildingAssetID, plus
 * offset, over AnimationTime. It completes AnimationTime + DelayToComplete seconds later, for
 * example 0.5 + 0.1 = 0.6 seconds. If no building is found it logs and completes at once.
 */
using UnityEngine;

public class TutorialStepFocusBuilding : TutorialStep {

	public string BuildingAssetID;

	public float AnimationTime = 0.5f;
	public float DelayToComplete = 0.1f;
    public Vector3 offset = Vector3.zero;

	public override void StartStep()
	{
		base.StartStep();
		BuildingController building = GameMaster.Instance.BuildingManager.FindFirstBuildingWithAssetID(BuildingAssetID);
		if(building == null)
		{
			Debug.LogError("Couldn't find building with given asset id to focus to.");
			CompleteStep();
		}
		else
		{
            CachedSingleton<CameraController>.Instance.AnimateTo(building.Center+ offset, AnimationTime);
			// Invoked by method name, so it depends on CompleteStep keeping that name.
			Invoke("CompleteStep", AnimationTime + DelayToComplete);
		}
    }
	
}
