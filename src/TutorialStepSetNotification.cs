/*
 * Tutorial step that sets a notification icon to the configured state and completes immediately in
 * the same call.
 */
using UnityEngine;

public class TutorialStepSetNotification : TutorialStep  {

    public NotificationIconController notificationIcon;
    public NotificationState state;

    public override void StartStep() {
        base.StartStep();
        notificationIcon.SetState(state);
        CompleteStep();
    }

    public override void CompleteStep() {
        base.CompleteStep();
    }
}
