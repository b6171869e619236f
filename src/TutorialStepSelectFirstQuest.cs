/*
 * Tutorial step that points at the first quest bar item and enables its button. When the button is
 * clicked, it hides the arrow and disables the button again.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStepSelectFirstQuest : TutorialStep {

    QuestBarItem item;

    public override void StartStep() {
        base.StartStep();
        item = GUIController.Instance.frames.questBar.GetQuestBarItem(0);
        master.tutorialArrow.ShowArrow(item.GetComponent<RectTransform>(), TutorialArrowType.TAP);
        item.ButtonComponent.interactable = true;
        item.ButtonComponent.onClick.AddListener(QuestOpenend);
    }

    void QuestOpenend() {
        // The listener is removed first so that repeat clicks do not complete the step twice.
        item.ButtonComponent.onClick.RemoveListener(QuestOpenend);
        CompleteStep();
    }

    public override void CompleteStep() {
        master.tutorialArrow.HideArrow();
        item.ButtonComponent.interactable = false;
        base.CompleteStep();
    }
}
