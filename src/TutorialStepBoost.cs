/*
 * Makes a tutorial step that waits for the player to boost. It completes on a confirmed click of
 * boostButton or through HandleProcessFinished, and shows a tap arrow meanwhile. The button is
 * made interactable only for the step if it was not already, and is turned back off on completion.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStepBoost : TutorialStep 
{
	public AdditionalConfirmButton boostButton;
	/// <summary>
	/// Remembers whether this step switched the button on, so only then is it switched off again.
	/// </summary>
	bool enabledButton;
	public override void StartStep ()
	{
		enabledButton = false;
		if(boostButton != null)
		{
			boostButton.OnConfirmedClick += CompleteStep;
			if(!boostButton.ButtonComponent.interactable)
			{
				boostButton.ButtonComponent.interactable = true;
				enabledButton = true;
			}
			master.tutorialArrow.ShowArrow(boostButton.GetComponent<RectTransform>(), TutorialArrowType.TAP);
		}
		base.StartStep ();
	}

	public void HandleProcessFinished (ProcessFinishedEvent e, object producedObject)
	{
		BuildingController b = producedObject as BuildingController;
		// An unboosted finish is claimed here with WasBoosted false before the step completes.
		if(!e.WasBoosted  && b != null)
		{
			b.ClaimConstructionFinished(e.WasBoosted);
		}
		
		CompleteStep ();
	}

	public override void CompleteStep ()
	{
		// Both the click and the process-finished path can call this. The guard keeps the cleanup
		// and the base completion to a single run.
		if(Completed)
			return;
		master.tutorialArrow.HideArrow();
		if(boostButton != null)
		{
			boostButton.OnConfirmedClick -= CompleteStep;
		}
		if(boostButton != null && enabledButton)
		{
			boostButton.ButtonComponent.interactable = false;
		}
		base.CompleteStep ();
	}
	
}
