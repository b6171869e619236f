/*
 * Shows a yes/no confirmation with the neighbourhood invitation header and a body formatted with
 * neighbourhoodName, with the arrow and selection limited to its yes button. The callback passed
 * to Show calls GuildJoined, which after 0.5 seconds shows an accept-only confirmation of success.
 * That dialog's callback is CompleteStep, which hides the arrow.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStepNeighboorHoodInvitation_CPT : TutorialStep
{
	private string neighbourhoodName = "Bavarian Union";

	public override void StartStep()
	{
		base.StartStep();
		Ask();
	}
	private void Ask(){
        // The body text's format placeholder is filled with neighbourhoodName.
        Singleton<GUIController>.Instance.frames.confirmationDialoge.Show(GUIFrameWindowConfirmation.WindowType.YesNo,
            GameMaster.Instance.LocaManager.GetLocalisedString("gui", "neighbourhood_invitation_header"),
            string.Format(GameMaster.Instance.LocaManager.GetLocalisedString("gui", "neighbourhood_invitation_body"), this.neighbourhoodName), GuildJoined);

        master.tutorialArrow.ShowArrow(Singleton<GUIController>.Instance.frames.confirmationDialoge.YesButton.GetComponent<RectTransform>(), TutorialArrowType.TAP);
		// Only the yes button stays selectable, so the invitation is the only choice offered.
		master.SetSelectableSolo(Singleton<GUIController>.Instance.frames.confirmationDialoge.YesButton);
	}
	private void GuildJoined(){
		// Called by name after 0.5 seconds, so renaming Confirm silently breaks the chain.
		Invoke("Confirm", 0.5f);
	}
	private void Confirm(){

        // Has no header; its accept callback ends the step.
        Singleton<GUIController>.Instance.frames.confirmationDialoge.Show(GUIFrameWindowConfirmation.WindowType.Accept,
            string.Empty,
            string.Format(GameMaster.Instance.LocaManager.GetLocalisedString("gui", "neighbourhood_invitation_successful"), this.neighbourhoodName), CompleteStep);

        master.tutorialArrow.ShowArrow(Singleton<GUIController>.Instance.frames.confirmationDialoge.AcceptButton.GetComponent<RectTransform>(), TutorialArrowType.TAP);
		master.SetSelectableSolo(Singleton<GUIController>.Instance.frames.confirmationDialoge.AcceptButton);

	}
	public override void CompleteStep ()
	{
		// Hides the arrow pointing at the accept button before completing.
		master.tutorialArrow.HideArrow();
		base.CompleteStep ();
	}
}
