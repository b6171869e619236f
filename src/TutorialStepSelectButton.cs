/*
 * Tutorial step that points the tap arrow at a button and completes on its first click.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStepSelectButton  : TutorialStep {

    public Button button;
    public bool ForceButtonSelectable = true;

    public override void StartStep() {
        if (button == null) {
            Debug.LogError("No Button referenced in Start Step " + gameObject.name);
        }
        base.StartStep();

        // When ForceButtonSelectable is false, the selectable and interactable state of the button
        // is left unchanged, and the step still waits for a click.
        if (ForceButtonSelectable)
        {
            master.SetSelectableSolo(button);
        }
        button.onClick.AddListener(OnClickedHandler);
        master.tutorialArrow.ShowArrow(button.transform as RectTransform, TutorialArrowType.TAP);
        if (ForceButtonSelectable)
        {
            button.interactable = true;
        }
    }

    void OnClickedHandler() {
        button.onClick.RemoveListener(OnClickedHandler);
        CompleteStep();
    }

    public override void CompleteStep() {
        master.tutorialArrow.HideArrow();
        base.CompleteStep();
    }
}
