/*
 * Tutorial step that waits startDelay seconds and then checks Window. If Window is already the
 * current frame, the step completes at once. Otherwise it waits for Window to show and completes
 * additionalWaitTime seconds later.
 */
using UnityEngine;

public class TutorialStepWaitForWindowOpen : TutorialStep {

    public GUIFrame Window;
    public float additionalWaitTime = 0;
    public float startDelay = 0.2f;

    public override void StartStep() {
        base.StartStep();
        Invoke("CheckWindowOpened", startDelay);
    }

    void CheckWindowOpened() {
        if (GUIController.Instance != null && GUIController.Instance.currentFrame == Window) {
            CompleteStep();
        } else {
            Window.OnFrameShow += WindowOpened;
        }
    }

    void WindowOpened() {
        Window.OnFrameShow -= WindowOpened;
        Invoke("CompleteStep", additionalWaitTime);
    }

    public override void CompleteStep() {
        base.CompleteStep();
    }
}
