/*
 * Tutorial step that, after the base highlight setup, makes the target building selectable. It
 * completes on the building's first normal press and hides the arrow.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStepSelectBuilding : TutorialStepHighlightBuilding {

    public bool DisableSelectables = true;

    public override void StartStep() {
        base.StartStep();
        if (DisableSelectables)
        {
            master.SetSelectableSolo(building.HoldDownHandler);
        }
        master.EnableBuilding(building, true);

        building.HoldDownHandler.NormalPress += OnBuildingPressed;
    }

    /// <summary>
    /// Overridden as empty, so nothing runs here when the base setup finishes.
    /// </summary>
    protected override void SetupFinished()
    {
    }

    void OnBuildingPressed() {
        building.HoldDownHandler.NormalPress -= OnBuildingPressed;
        master.tutorialArrow.HideArrow();
        CompleteStep();
    }

    public void SkipStep()
    {
        OnBuildingPressed();
    }
}
