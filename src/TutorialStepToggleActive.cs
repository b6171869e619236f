/*
 * Tutorial step that sets every listed game object active or inactive according to the active
 * flag, then completes immediately.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialStepToggleActive : TutorialStep  {

    public List<GameObject> gameObjects;
    public bool active = false;

	public override void StartStep() {
        base.StartStep();

        foreach (var go in gameObjects)
        {
            go.SetActive(active);
        }

        CompleteStep();
    }
}
