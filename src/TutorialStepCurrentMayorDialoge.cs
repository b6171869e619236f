/*
 * Shows the mayor's current dialog without moving the cursor, then completes immediately.
 */
using UnityEngine;

public class TutorialStepCurrentMayorDialoge : TutorialStep {
	
	public override void StartStep ()
	{
		base.StartStep ();
		master.MayorController.ShowCurrentDialog();
		
		CompleteStep();
	}
}
