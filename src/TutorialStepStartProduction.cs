/*
 * Tutorial step that points the swipe arrow at the product button for AssetID in the production
 * window. It completes shortly after production of that good starts. If a building is focused and
 * ProductionFinished is set, the step keeps watching that building. It raises ProductionFinished
 * when the observed process spawns its item, which can happen after the step has completed.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStepStartProduction : TutorialStep {

    public string AssetID;

    GUIFrameWindowBuildingProduction contextMenu;
    BuildingController focusedBuilding;

    private ProductionProcess observedProcess;

    [SerializeField]
    public ProcessFinishedEv ProductionFinished;

    public override void StartStep() {
        base.StartStep();
        Messenger.AddListener<ProductionProcess>("productionStarted", OnProductionStartedHandler);

        contextMenu = GUIController.Instance.frames.buildingProductionWindow;
        focusedBuilding = contextMenu.FocusedBuilding;

        // The spawn subscription is made only when there is a focused building and a
        // ProductionFinished event to raise.
        if (focusedBuilding != null && ProductionFinished != null) {
            focusedBuilding.OnItemSpawned += OnItemSpawned;
        }

        HighlightProduct();
    }

    void HighlightProduct() {
        var product = contextMenu.GetButtonForProduct(AssetID);
        if (product == null) {
            Debug.LogError("No product " + AssetID + " found!");
            return;
        }

        RectTransform rectTransform = product.transform as RectTransform;

        // All selectables are disabled and then only the product button is re-enabled, so the
        // swipe is the only input left.
        master.DisableAllSelectables();
        product.interactable = true;
        master.tutorialArrow.ShowArrow(rectTransform, TutorialArrowType.SWIPE_PRODUCTION);
    }

    void OnProductionStartedHandler(ProductionProcess process) {
        if (process.Good.asset_id == AssetID) {
            observedProcess = process;
            Messenger.RemoveListener<ProductionProcess>("productionStarted", OnProductionStartedHandler);
            // Completion is deferred by 0.01 seconds through Invoke instead of running inside the
            // broadcast.
            Invoke("CompleteStep", 0.01f);
        }
    }

    void OnItemSpawned(ProcessFinishedEvent e, Collectable good) {
        if (focusedBuilding != null && e.FinishedProcess == observedProcess) {
            focusedBuilding.OnItemSpawned -= OnItemSpawned;
            if (ProductionFinished != null) {
                ProductionFinished.Invoke(e, good);
            }
        }
    }

    public override void CompleteStep() {
        master.tutorialArrow.HideArrow();
        master.DisableAllSelectables();
        base.CompleteStep();
    }
}
