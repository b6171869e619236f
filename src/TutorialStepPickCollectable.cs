/*
 * Makes a tutorial step that enables Collectable, points a tap arrow at it and completes when it
 * is collected. Collectable must be set before StartStep, as TutorialStepConditionalBoost does.
 */
using UnityEngine;

public class TutorialStepPickCollectable : TutorialStep {

	public Collectable Collectable;

	public override void StartStep ()
	{
		base.StartStep ();
		Collectable.interactable = true;
		// Completion comes from the collect event, not from the tap itself.
		Collectable.OnCollect += CompleteStep;
		
		master.tutorialArrow.ShowArrow(Collectable.transform as RectTransform, TutorialArrowType.TAP);
	}

	public override void CompleteStep ()
	{
		
		master.tutorialArrow.HideArrow();
		// Unsubscribes so that a later collect does not complete the step again.
		Collectable.OnCollect -= CompleteStep;
		base.CompleteStep ();
		
	}
}
