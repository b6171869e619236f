/*
 * Tutorial step that completes waitTime seconds after it starts, through a delayed Invoke.
 */
using UnityEngine;

public class TutorialStepWait : TutorialStep {

    public float waitTime = 1f;

    public override void StartStep() {
        base.StartStep();
        Invoke("CompleteStep", waitTime);
    }

    public override void CompleteStep() {
        base.CompleteStep();
    }
}
