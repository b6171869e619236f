/*
 * Tutorial step that waits until the first building with BuildingID produces a positive amount of
 * GoodID. At start it makes the building and the background close button interactable if they are
 * not, remembering which ones it changed. Each time the production window shows, the selectables
 * can be narrowed to the GoodID product button once the items are filled. After production starts,
 * only the building, the background close button and the boost button stay usable. On completion
 * the step removes its listeners and turns off only what it turned on itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStepWaitForProduction : TutorialStep  {


    public string BuildingID;
    public string GoodID;

    public UnityEngine.Events.UnityEvent ProductionStarted;

    private GUIFrameWindowBuildingProduction contextMenu;
    private BuildingController focusedBuilding;

    /// <summary>
    /// This flag decides whether SetButtonSolo re-enables the product button and whether
    /// CompleteStep still has to remove the production-start listener.
    /// </summary>
    private bool productionStarted = false;
    private bool enabledBuilding = false;
    private bool enabledBackgroundClose = false;

    public bool DisableSelectables = true;

    public override void StartStep() {
        base.StartStep();

        enabledBuilding = false;
        enabledBackgroundClose = false;
        focusedBuilding = GameMaster.Instance.BuildingManager.FindFirstBuildingWithAssetID(BuildingID);

        if (!focusedBuilding.HoldDownHandler.interactable) {
            focusedBuilding.HoldDownHandler.interactable = true;
            enabledBuilding = true;
        }

        if (!GUIController.Instance.backgroundCloseButton.interactable)
        {
            GUIController.Instance.backgroundCloseButton.interactable = true;
            enabledBackgroundClose = true;
        }

        Messenger.AddListener<string, int>("inventoryRelativeUpdate_" + GoodID, OnItemProduced);
        Messenger.AddListener<ProductionProcess>("productionStarted", OnProductionStartedHandler);

        contextMenu = GUIController.Instance.frames.buildingProductionWindow;
        contextMenu.OnFrameShow += OnMenuShow;
    }

    void OnMenuShow() {
        if (DisableSelectables) 
        {
            contextMenu.OnItemsFilled += SetButtonSolo;
        }
    }

    void SetButtonSolo() {
        // Unsubscribing right away means each time the frame is shown, only its first item fill is
        // handled.
        contextMenu.OnItemsFilled -= SetButtonSolo;
        DisableAll();
        if (!productionStarted) {
            var product = contextMenu.GetButtonForProduct(GoodID);
            product.interactable = true;
        }
    }

    void OnProductionStartedHandler(ProductionProcess process) {
        if (process.Good.asset_id == GoodID) {
            Messenger.RemoveListener<ProductionProcess>("productionStarted", OnProductionStartedHandler);
            productionStarted = true;
            if (DisableSelectables)
            {
                // This is deferred by 0.01 seconds through Invoke instead of running inside the
                // broadcast.
                Invoke("DisableAll", 0.01f);
            }

            if (ProductionStarted != null) {
                ProductionStarted.Invoke();
            }
        }
    }

    void DisableAll() {
        master.DisableAllSelectables();
        focusedBuilding.HoldDownHandler.interactable = true;
        GUIController.Instance.backgroundCloseButton.interactable = true;
        contextMenu.BoostProductionButton.ButtonComponent.interactable = true;
    }

    void OnItemProduced(string id, int amount) {
        // Negative or zero inventory changes of GoodID do not complete the step.
        if (amount > 0) {
            GUIController.Instance.HideCurrentFrame();
            CompleteStep();
        }
    }

    public override void CompleteStep() {
        Messenger.RemoveListener<string, int>("inventoryRelativeUpdate_" + GoodID, OnItemProduced);
        // Once production has started, this listener was already removed in
        // OnProductionStartedHandler.
        if (!productionStarted) {
            Messenger.RemoveListener<ProductionProcess>("productionStarted", OnProductionStartedHandler);
        }

        if (DisableSelectables)
        {
            if (enabledBuilding)
            {
                master.EnableBuilding(BuildingID, false);
            }

            if (enabledBackgroundClose)
            {
                GUIController.Instance.backgroundCloseButton.interactable = false;
            }
        }
        contextMenu.OnFrameShow -= OnMenuShow;
        base.CompleteStep();
    }
}
