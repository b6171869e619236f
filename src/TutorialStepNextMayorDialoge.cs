/*
 * Advances the mayor one dialog within the chapter and shows it. It then makes the confirmation
 * accept button interactable and completes immediately.
 */
using UnityEngine;
using UnityEngine.UI;
public class TutorialStepNextMayorDialoge : TutorialStep {
	
	public override void StartStep ()
	{
		base.StartStep ();
		master.MayorController.NextDialog();
		
		Singleton<GUIController>.Instance.frames.confirmationDialoge.AcceptButton.interactable = true;
		
		CompleteStep();
	}
}
