/*
 * Tutorial step that shows one GUI frame and completes immediately.
 */
using UnityEngine;

public class TutorialStepShowFrame : TutorialStep {

    public GUIFrame frame;

    public override void StartStep() {
        base.StartStep();
        frame.Show();
        CompleteStep();
    }

    public override void CompleteStep() {
        base.CompleteStep();
    }
}
