using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Step to highlight a toggle
/// </summary>
public class TutorialStepSelectToggle : TutorialStep {

    public Toggle toggle;

    public override void StartStep() {
        if (toggle == null) {
            Debug.LogError("No Toggle referenced in Start Step " + gameObject.name);
        }
        base.StartStep();

        // Only this toggle stays selectable, so switching it on is the only way forward.
        master.SetSelectableSolo(toggle);
        toggle.onValueChanged.AddListener(OnValueChangedHandler);
        master.tutorialArrow.ShowArrow(toggle.transform as RectTransform, TutorialArrowType.TAP);

        toggle.interactable = true;
    }

    void OnValueChangedHandler(bool isOn) {
        // Switching the toggle off does not complete the step; completing removes the listener.
        if (isOn) {
            CompleteStep();
        }
    }

    public override void CompleteStep() {
        toggle.onValueChanged.RemoveListener(OnValueChangedHandler);
        master.tutorialArrow.HideArrow();
        base.CompleteStep();
    }
}
