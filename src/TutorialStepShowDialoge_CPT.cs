/*
 * Tutorial step that shows a confirmation dialog with the configured texts. It points the arrow at
 * the dialog's positive button and leaves only that button selectable.
 */
using UnityEngine;

public class TutorialStepShowDialoge_CPT : TutorialStep  {

    public GUIFrameWindowConfirmation.WindowType windowType;
    public string headerText;
    public string bodyText;

    public override void StartStep() {
        base.StartStep();
        // CompleteStep is the positive callback and null is the other callback, so confirming is
        // what finishes the step.
        GUIController.Instance.frames.confirmationDialoge.Show(windowType, headerText, bodyText, CompleteStep, null);
        
        master.tutorialArrow.ShowArrow(GUIController.Instance.frames.confirmationDialoge.currentPositiveButton.GetComponent<RectTransform>(), TutorialArrowType.TAP);
        master.SetSelectableSolo(GUIController.Instance.frames.confirmationDialoge.currentPositiveButton);
    }

    public override void CompleteStep() {
        master.tutorialArrow.HideArrow();
        base.CompleteStep();
    }
}
