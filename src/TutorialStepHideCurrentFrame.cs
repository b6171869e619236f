/*
 * Hides whatever frame the GUI controller currently shows and completes immediately; the
 * CompleteStep override only defers to the base.
 */
using UnityEngine;
using UnityEngine.UI;
public class TutorialStepHideCurrentFrame : TutorialStep {
	
	public override void StartStep ()
	{
		base.StartStep ();
		Singleton<GUIController>.Instance.HideCurrentFrame ();
		CompleteStep();
	}
	public override void CompleteStep ()
	{

		
		base.CompleteStep ();
		
	}
}
