/*
 * Shows a drawer with a building's name, its live remaining construction time and a boost button
 * with the boost cost. Open subscribes to the construction process events, and Hide removes them
 * again; the boost cost event refreshes the button, and the finish event closes the current frame.
 * A coroutine rewrites the timer every frame while the drawer is shown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

//this class is a child of GUIFrame is spans the window and blocks the background of the game...
public class GUIFrameDrawerConstruction : GUIFrameDrawer {
    private AdditionalConfirmButton boostButton;
    public Text BuildingNameText;
    public Text TimerText;
    
    BuildingController curBuilding;

    public override void Awake() {
        boostButton = GetComponentInChildren<AdditionalConfirmButton>();
        // Boosting runs on the confirm button's confirmed click, then broadcasts "boosted" to
        // Messenger listeners.
        boostButton.OnConfirmedClick += delegate {
            curBuilding.BoostConstructionProcess();
            Messenger.Broadcast("boosted");
        };

        base.Awake();
    }

    public void Open(BuildingController building) {
        // Buildings not under construction are refused with a warning, leaving curBuilding
        // unchanged.
        if (!building.IsUnderConstruction) {
            Debug.LogWarning("Building is not under construction");
            return;
        }
        
        curBuilding = building;

        building.ConstructionProcess.BoostCostChanged += UpdateBoostButton;
        building.ConstructionProcess.ProcessFinished += FinishHide;

        BuildingNameText.text = GameMaster.Instance.LocaManager.GetLocalisedString(curBuilding.BalancingData);
        TimerText.text = TimeHelper.GetFormattedTimeString (building.ConstructionProcess.GetTimeLeft ());

        boostButton.gameObject.SetActive(true);
        boostButton.ButtonText.text = building.ConstructionProcess.BoostCost.ToString("N0");

        base.Show();
        StartCoroutine(UpdateTimer());
    }

    public override void Hide()
    {
        base.Hide();       
        if(curBuilding.ConstructionProcess != null){
            curBuilding.ConstructionProcess.BoostCostChanged -= UpdateBoostButton;
            curBuilding.ConstructionProcess.ProcessFinished -= FinishHide;
        }
    }

    void UpdateBoostButton(int boostCost)
    {
        boostButton.ButtonText.text = boostCost.ToString("N0");
        // Boost is clickable only while hard currency covers the cost, e.g. 40 hard against a cost
        // of 50 disables it.
        boostButton.ButtonComponent.interactable = GameMaster.Instance.Inventory["hard"] >= boostCost;
    }

    void FinishHide(ProcessFinishedEvent e)
    {
        Singleton<GUIController>.Instance.HideCurrentFrame();
    }

    IEnumerator UpdateTimer ()
    {
        while (IsShown) {
			TimerText.text = TimeHelper.GetFormattedTimeString (curBuilding.ConstructionProcess.GetTimeLeft ());
            yield return new WaitForEndOfFrame();
        }
    }
}
