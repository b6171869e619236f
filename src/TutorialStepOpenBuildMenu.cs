/*
 * Makes a tutorial step that waits for the build menu drawer to open. It subscribes to the
 * drawer's show and hide events, then either completes at once if the drawer is already shown, or
 * enables the build menu button and points a tap arrow at it. On opening, the button is made
 * non-interactable and the step completes. OnBuildMenuClosed is an empty hook for subclasses.
 */
using UnityEngine;

public class TutorialStepOpenBuildMenu : TutorialStep {

	protected GUIFrameDrawerBuildMenu buildMenu;

	public override void StartStep ()
	{
		base.StartStep();
		buildMenu = Singleton<GUIController>.Instance.frames.buildMenuDrawer;
		buildMenu.OnFrameShow += OnBuildMenuOpened;
		buildMenu.OnFrameHide += OnBuildMenuClosed;
		HighlightBuildMenuButton();

	}

	protected virtual void OnBuildMenuOpened()
	{
		// Blocks the button so the player cannot toggle the menu shut through it.
		Singleton<GUIController>.Instance.buttons.buildMenuButton.interactable = false;
		CompleteStep();
	}

	protected virtual void OnBuildMenuClosed()
	{
	}

	void HighlightBuildMenuButton()
	{
		if(!buildMenu.IsShown)
		{
			Singleton<GUIController>.Instance.buttons.buildMenuButton.interactable = true;
			master.tutorialArrow.ShowArrow(Singleton<GUIController>.Instance.buttons.buildMenuButton.GetComponent<RectTransform>(), TutorialArrowType.TAP);
		}
		else
		{
			// The drawer is already open, so the step completes inside StartStep, after the
			// subscriptions are made.
			OnBuildMenuOpened();
		}
	}
	
	public override void CompleteStep ()
	{
		
		// Runs first; Unity's Destroy takes effect at the end of the frame, so the arrow and
		// unsubscription below still run.
		base.CompleteStep ();
		master.tutorialArrow.HideArrow();
		
		buildMenu.OnFrameShow -= OnBuildMenuOpened;
		buildMenu.OnFrameHide -= OnBuildMenuClosed;
	}
}
