/*
 * Tutorial step that shows or hides one GUI frame depending on the show flag, then completes
 * immediately.
 */
using UnityEngine;

public class TutorialStepToggleFrame : TutorialStep  {

    public GUIFrame frame;
    public bool show = true;

    public override void StartStep() {
        base.StartStep();
        if (show)
        {
            frame.Show();
        }
        else
        {
            frame.Hide();
        }
        CompleteStep();
    }
}
