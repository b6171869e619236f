/*
 * Tutorial step that shows a yes/no confirmation offering a restart. Yes calls the scene manager's
 * RestartGame, and No logs a message and quits the application.
 */
using UnityEngine;

public class TutorialStepRestartTutorialDialoge : TutorialStep {

    public override void StartStep() {
        base.StartStep();

        GUIController.Instance.frames.confirmationDialoge.Show(
            GUIFrameWindowConfirmation.WindowType.YesNo, "Restart the prototype",
            "Thank you for playing. Do you want to restart the prototype? Otherwise, "
            +"servus and good bye ;)", SceneLoadingManager.Instance.RestartGame, QuitGame);
        // Both buttons are made interactable explicitly, so the choice can be made even after
        // earlier steps disabled selectables.
        GUIController.Instance.frames.confirmationDialoge.YesButton.interactable = true;
        GUIController.Instance.frames.confirmationDialoge.NoButton.interactable = true;
    }

    void QuitGame()
    {
        Debug.Log("Quit game");
        Application.Quit();
    }


    public override void CompleteStep() {
        base.CompleteStep();
    }
}
