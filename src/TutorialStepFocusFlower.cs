/*
 * Makes a tutorial step that moves the first flower in the FlowerManager list to grid cell (-10,
 * -10), animates the camera there over AnimationTime, and completes after AnimationTime +
 * DelayToComplete seconds. With no flowers it logs and completes at once.
 */
using UnityEngine;

public class TutorialStepFocusFlower : TutorialStep {

	public float AnimationTime = 0.5f;
	public float DelayToComplete = 0.1f;

	public override void StartStep()
	{
		base.StartStep();
		FlowerController flower = GameMaster.Instance.FlowerManager.flowers.Count > 0 ? GameMaster.Instance.FlowerManager.flowers[0] : null;

        GridDimension spawnpoint = new GridDimension(-10, -10);

        if (flower == null)
		{
			Debug.LogError("Couldn't find flower to focus to.");
			CompleteStep();
		}
		else
		{
            // The flower's position is overwritten before the camera moves, so the camera targets
            // the cell, not the flower's old spot.
            flower.transform.position = spawnpoint.Position3D();
            CachedSingleton<CameraController>.Instance.AnimateTo(flower.transform.position, AnimationTime);
			Invoke("CompleteStep", AnimationTime + DelayToComplete);
		}
    }
	
}
