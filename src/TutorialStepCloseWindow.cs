/*
 * Makes a tutorial step that completes when the given window hides. It points a tap arrow at the
 * close button and makes that button interactable if needed. On completion it restores the button
 * and broadcasts "tutorialStepCompleted" with the step's dotted hierarchy name.
 */
using UnityEngine;
using UnityEngine.UI;
public class TutorialStepCloseWindow : TutorialStep {
	public GUIFrame window;
	public Button button;
	/// <summary>
	/// True only if this step made the button interactable.
	/// </summary>
	bool enabledButton;
	public override void StartStep ()
	{
		
		if(button == null)
		{
			Debug.LogError("No Button referenced in Start Step " + gameObject.name);
		}
		base.StartStep();
		window.OnFrameHide += OnFrameHideHandler;
		if(button != null)
		{
			master.tutorialArrow.ShowArrow(button.transform as RectTransform, TutorialArrowType.TAP);
			if(!button.interactable)
			{
				button.interactable = true;
				enabledButton = true;
			}
		}
	}

	void OnFrameHideHandler()
	{
		// Unsubscribes before completing so that a later hide of the same window has no effect.
		window.OnFrameHide -= OnFrameHideHandler;
		CompleteStep();
	}

	public override void CompleteStep ()
	{
		master.tutorialArrow.HideArrow();
		if(enabledButton)
		{
			button.interactable = false;
		}

		string tutorialName = gameObject.name;
		if(parentStep != null)
		{
            // Prefixes parent step names, for example "Chapter1.Intro.Close".
            tutorialName = GetRecursiveParentString(tutorialName);
		}
		Messenger.Broadcast<string>("tutorialStepCompleted", tutorialName);
		base.CompleteStep();
	}
}
