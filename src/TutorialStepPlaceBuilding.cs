/*
 * Tutorial step that guides the player through the build menu to place one building. While the
 * menu is open, the arrow points at the category tab until that category is active, then at the
 * item for AssetID. Category changes switch between these two targets. Placing a matching building
 * completes the step. When that building's construction later finishes, ProcessFinished is raised
 * with it. Item-button changes made by the step are undone on completion.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStepPlaceBuilding : TutorialStepOpenBuildMenu {

    public string AssetID;
    public GlobalNames.Buildings.Category category;

    private BuildMenuItem toBePlaced;
    private BuildingController placedBuilding;
    /// <summary>
    /// Records whether this step switched the item button on, so CompleteStep switches off only
    /// what the step enabled itself.
    /// </summary>
    private bool itemButtonEnabled;

    public bool DisableSelectables = true;


    [SerializeField]
    public ProcessFinishedEv ProcessFinished;

    public override void StartStep() {
        base.StartStep();
        itemButtonEnabled = false;
        GameMaster.Instance.BuildingManager.BuildingAdded += BuildingPlacedHandler;
    }

    protected override void OnBuildMenuOpened() {
        HighlightCategoryTab();
        buildMenu.OnCategoryChanged += OnCategoryChanged;
    }

    protected override void OnBuildMenuClosed() {
        buildMenu.OnCategoryChanged -= OnCategoryChanged;
        master.tutorialArrow.HideArrow();
    }

    void HighlightCategoryTab() {


        // If the wanted tab is already on, the step goes straight to the item. Otherwise it points
        // at the tab and waits for OnCategoryChanged.
        if (buildMenu._categoryTabs[category].GetComponent<Toggle>().isOn)
        {
            HighlightItem();
        }
        else
        {
            if (DisableSelectables)
            {
                master.SetSelectableSolo(buildMenu._categoryTabs[category].ToggleComponent);
            }
            master.tutorialArrow.ShowArrow(buildMenu._categoryTabs[category].GetComponent<RectTransform>(), TutorialArrowType.TAP);
        }
    }

    void HighlightItem() {
        buildMenu.ScrollToItem(AssetID);
        // If AssetID is not found in the current category, no arrow is shown.
        toBePlaced = buildMenu.GetItemInCurrentCategory(AssetID);
        if (toBePlaced != null) {
            if (!toBePlaced.itemButton.interactable) {
                toBePlaced.itemButton.interactable = true;
                toBePlaced.itemButton.HoldDownHandler.interactable = true;
                itemButtonEnabled = true;
            }
            master.tutorialArrow.ShowArrow(toBePlaced.GetComponent<RectTransform>(), TutorialArrowType.SWIPE_PLACE_BUILDING);
        }
    }

    void OnCategoryChanged(GlobalNames.Buildings.Category category) {
        if (this.category == category) {
            HighlightItem();
        }
        else {
            HighlightCategoryTab();
        }
    }

    void BuildingPlacedHandler(BuildingController building) {
        // Buildings with other asset IDs are ignored and the subscription stays in place, so only
        // the first matching placement completes the step.
        if (building.BalancingData.Asset_id == AssetID) {
            GameMaster.Instance.BuildingManager.BuildingAdded -= BuildingPlacedHandler;
            placedBuilding = building;
            if (building.IsUnderConstruction)
            {
                // This subscription outlives the step's completion, so ProcessFinished can still
                // be raised when construction ends.
                building.ConstructionProcess.ProcessFinished += ConstructionFinishedHandler;
            }
            else 
            {
                Debug.LogError("Step place building completed but building with AssetID already finished construction");
            }

            if (DisableSelectables) 
            {
                master.EnableBuilding(building, false);
            }
            CompleteStep();
        }
    }

    void ConstructionFinishedHandler(ProcessFinishedEvent e) {
        e.FinishedProcess.ProcessFinished -= ConstructionFinishedHandler;
        if (ProcessFinished != null) {
            ProcessFinished.Invoke(e, placedBuilding);
        }
    }

    public override void CompleteStep() {
        if (DisableSelectables)
        {
            master.DisableSelectable(buildMenu._categoryTabs[category].ToggleComponent);
        }

        if (itemButtonEnabled) {
            toBePlaced.itemButton.interactable = false;
            toBePlaced.itemButton.HoldDownHandler.interactable = false;
        }
        // The broadcast text is the step name, extended with its parent chain when the step is
        // nested, followed by a space and AssetID.
        string myName = gameObject.name;
        if (parentStep != null)
        {
            myName = GetRecursiveParentString(myName);
        }

        Messenger.Broadcast("tutorialStepCompleted", myName + " " + AssetID);
        base.CompleteStep();
    }
}
