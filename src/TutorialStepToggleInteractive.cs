/*
 * Tutorial step that sets interactable either on all selectables or only on the listed ones, then
 * completes immediately.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialStepToggleInteractive : TutorialStep  {

    public bool useAllSelectables = false;
    public List<Selectable> useDistinceSelectables;
    public bool interactable = false;

	public override void StartStep() {
        base.StartStep();
        if (useAllSelectables)
        {
            // Selectable.allSelectables lists only the selectables that are currently active, so
            // inactive ones keep their state.
            foreach (var s in Selectable.allSelectables)
            {
                s.interactable = interactable;
            }
        }
        else 
        {
            foreach (var s in useDistinceSelectables)
            {
                s.interactable = interactable;
            }
        }

        CompleteStep();
    }
}
