/// <summary>
/// Makes a tutorial step that waits for a production process to finish, reacting to whether it was
/// boosted and whether the player closed FocusedFrame on the way. Hiding and showing the frame
/// alternate two handlers, enable the building and, on the first hide only, play the next mayor
/// dialog. A boosted finish skips the mayor dialogs that were not shown and completes. An unboosted
/// finish chains new steps, an optional tap, then a mayor dialog, then picking the produced
/// collectable, and completes after the last one.
/// </summary>
public class TutorialStepConditionalBoost : TutorialStep
{
    public GUIFrame FocusedFrame;
    public AdditionalConfirmButton BoostButton;
    public string BuildingAssetID;

    /// <summary>
    /// Set on the first hide and never cleared; it decides which dialogs were already played.
    /// </summary>
    bool wasWindowHidden = false;


    public override void StartStep()
    {
        base.StartStep();

        FocusedFrame.OnFrameHide += HandleWindowHide;
    }


    public void HandleProductionFinish(ProcessFinishedEvent e, object producedObject)
    {
        // After production, hiding the frame no longer triggers dialogs.
        FocusedFrame.OnFrameHide -= HandleWindowHide;
        if (e.WasBoosted)
        {
            // When the frame was hidden, HandleWindowHide already played one dialog, so one skip
            // remains. Otherwise two are skipped.
            if (!wasWindowHidden)
            {
                master.MayorController.SkipDialog(); // focus was displayed, but not shown on screen
            }
            master.MayorController.SkipDialog();
            CompleteStep();

        }
        else
        {
            // Created without starting; it starts either after the tap step or directly below.
            var dialog = master.CreateTutorialStep<TutorialStepNextMayorDialoge>(this.transform);
            if (!wasWindowHidden)
            {
                var tap = master.CreateTutorialStep<TutorialStepTap>(this.transform);
                var dialogCopy = Instantiate(dialog.gameObject);
                dialogCopy.transform.SetParent(tap.transform);

                // A fresh event drops any earlier listeners, so the tap's completion only starts
                // the dialog.
                tap.StepCompleted = new TutorialStep.StepCompletedEvent();

                tap.StepCompleted.AddListener((x) => { dialog.StartStep(); });
                tap.StartStep();
            }
            var pickGoodStep = master.CreateTutorialStep<TutorialStepPickCollectable>(this.transform);

            var collectable = producedObject as Collectable;
            // Kept non-interactable until pickGoodStep starts and enables it.
            collectable.interactable = false;
            pickGoodStep.Collectable = collectable;

            dialog.StepCompleted = new TutorialStep.StepCompletedEvent();
            // The dialog step completes inside its own StartStep, so this chain must be wired
            // before the dialog is started.
            dialog.StepCompleted.AddListener((x) => { pickGoodStep.StartStep(); });


            pickGoodStep.StepCompleted = new TutorialStep.StepCompletedEvent();
            pickGoodStep.StepCompleted.AddListener((x) => { CompleteStep(); });


            // With the frame already hidden there is no tap, and the dialog starts now.
            if (wasWindowHidden)
            {
                dialog.StartStep();
            }

            if (!string.IsNullOrEmpty(BuildingAssetID))
            {
                // Disabled here and enabled again in HandleWindowHide.
                master.DisableBuilding(BuildingAssetID);
            }

        }
    }

    void HandleWindowHide()
    {
        FocusedFrame.OnFrameHide -= HandleWindowHide;
        // Swaps to the show handler, so hide and show alternate.
        FocusedFrame.OnFrameShow += HandleWindowShow;
        if (!string.IsNullOrEmpty(BuildingAssetID))
        {
            master.EnableBuilding(BuildingAssetID);
        }
        if (!wasWindowHidden)
        {
            var dialog = master.CreateTutorialStep<TutorialStepNextMayorDialoge>(this.transform);
            // The dialog starts 0.1 seconds later through DelayedMethod.
            StartCoroutine(DelayedMethod(() => { dialog.StartStep(); }, 0.1f));
            wasWindowHidden = true;
        }

    }

    void HandleWindowShow()
    {
        FocusedFrame.OnFrameShow -= HandleWindowShow;
        FocusedFrame.OnFrameHide += HandleWindowHide;
        // Called by name after 0.1 seconds, so renaming OnWindowShow silently stops it.
        Invoke("OnWindowShow", 0.1f);
    }

    void OnWindowShow()
    {
        // Only the boost button stays selectable while the frame is open.
        master.SetSelectableSolo(BoostButton.ButtonComponent);
        Singleton<GUIController>.Instance.backgroundCloseButton.interactable = true;
    }

    System.Collections.IEnumerator DelayedMethod(UnityEngine.Events.UnityAction method, float time)
    {
        yield return new UnityEngine.WaitForSeconds(time);
        method();
    }

    public override void CompleteStep()
    {
        // Both handlers are removed because either one may be subscribed at this point.
        FocusedFrame.OnFrameHide -= HandleWindowHide;
        FocusedFrame.OnFrameShow -= HandleWindowShow;
        base.CompleteStep();
    }
}
