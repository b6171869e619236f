/*
 * Tutorial step that leaves only the upgrade button's child Button selectable and points the tap
 * arrow at it. It completes when the upgrade button raises OnUpgrade.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStepUpgrade : TutorialStep {

    public UpgradeButton button;

    public override void StartStep() {
        if (button == null) {
            Debug.LogError("No Button referenced in Start Step " + gameObject.name);
        }
        base.StartStep();

        var buyButton = button.GetComponentInChildren<Button>();
        master.SetSelectableSolo(buyButton);
        button.OnUpgrade += CompleteStep;
        master.tutorialArrow.ShowArrow(buyButton.transform as RectTransform, TutorialArrowType.TAP);
    }

    void OnClickedHandler() {
        CompleteStep();
    }

    public override void CompleteStep() {
        // Unsubscribing here stops a later upgrade from completing the step again.
        button.OnUpgrade -= CompleteStep;
        master.tutorialArrow.HideArrow();
        base.CompleteStep();
    }
}
