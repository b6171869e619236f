/*
 * Tutorial step that waits startDelay seconds and then waits for the current frame to hide. It
 * completes additionalWaitTime seconds after the frame hides, or at once if no frame is shown.
 */
using UnityEngine;

public class TutorialStepWaitForWindowClose : TutorialStep {
    public float additionalWaitTime = 0;
    public float startDelay = 0.2f;

    public override void StartStep() {
        base.StartStep();
        Invoke("CheckWindowOpened", startDelay);
    }

    void CheckWindowOpened() {
        if (GUIController.Instance != null && GUIController.Instance.currentFrame != null) {
            GUIController.Instance.currentFrame.OnFrameHide += WindowClosed;
        } else {
            CompleteStep();
        }
    }

    void WindowClosed() {
        GUIController.Instance.currentFrame.OnFrameHide -= WindowClosed;
        Invoke("CompleteStep", additionalWaitTime);
    }

    public override void CompleteStep() {
        base.CompleteStep();
    }
}
