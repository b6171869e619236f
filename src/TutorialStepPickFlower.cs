/*
 * Tutorial step that disables all selectables except the flowers' hold handlers. It completes on
 * the first flower inventory update and then re-enables all selectables.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStepPickFlower : TutorialStep {

    public override void StartStep() {
        base.StartStep();
        master.DisableAllSelectables();

        foreach (var flower in GameMaster.Instance.FlowerManager.flowers)
        {
            flower.HoldDownHandler.interactable = true;
        }

        Messenger.AddListener<string, int>("inventoryRelativeUpdate_flower", InventoryUpdated);
    }

    void InventoryUpdated(string id, int amount)
    {
        // Unsubscribing before completing stops later flower updates from completing the step
        // again.
        Messenger.RemoveListener<string, int>("inventoryRelativeUpdate_flower", InventoryUpdated);
        CompleteStep();
    }


    public override void CompleteStep() {
        master.EnableAllSelectables();
        base.CompleteStep();
    }
}
