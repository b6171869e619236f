/*
 * Tutorial step that completes on the next global tap. Taps in the first minWaitTime seconds are
 * ignored, as are taps made while the settings frame is shown.
 */
using UnityEngine;

public class TutorialStepTap : TutorialStep {

    public float minWaitTime = 0.75f;

    public override void StartStep() {
        base.StartStep();
        // A zero or negative wait registers the tap listener at once.
        if (minWaitTime > 0) {
            Invoke("RegisterTap", minWaitTime);
        }
        else {
            RegisterTap();
        }
    }

    void RegisterTap() {
        GameMaster.Instance.InputManager.GlobalTapped += Tapped;
    }

    void Tapped()
    {
        if (!GUIController.Instance.frames.settings.IsShown)
        {
            GameMaster.Instance.InputManager.GlobalTapped -= Tapped;
            CompleteStep();
        }
    }

    public override void CompleteStep() {
        base.CompleteStep();
    }
}
