/*
 * Sets the mayor cursor to ChapterIndex and DialogIndex and shows that dialog. It then makes the
 * confirmation dialog's accept button interactable and completes immediately.
 */
using UnityEngine;
using UnityEngine.UI;
public class TutorialStepJumpToMayorChapter : TutorialStep {

	public int ChapterIndex;
	public int DialogIndex;
	
	public override void StartStep ()
	{
		base.StartStep ();
		master.MayorController.JumpToChapter(ChapterIndex, DialogIndex);
		
		Singleton<GUIController>.Instance.frames.confirmationDialoge.AcceptButton.interactable = true;
		
		CompleteStep();
	}
}
