/*
 * Advances the mayor to the next chapter and shows its first dialog. It then makes the
 * confirmation accept button interactable and completes immediately.
 */
using UnityEngine;
using UnityEngine.UI;
public class TutorialStepNextMayorChapter : TutorialStep {
		
	public override void StartStep ()
	{
		base.StartStep ();
		master.MayorController.NextChapter();
		
		Singleton<GUIController>.Instance.frames.confirmationDialoge.AcceptButton.interactable = true;
		
		CompleteStep();
	}
}
