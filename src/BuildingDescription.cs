/*
 * Fills a building info popup from balancing data, then shows it at the given anchor: localised
 * name and description, a placed/available count for non-deco buildings, and the build time of
 * level 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingDescription : InfoDescription {

    public Text nameText;
    public Text descriptionText;
    public Text timeText;
    public Text amountText;
    public GameObject TimeDisplayGroup;

    public void Show(BalancingBuilding buildingData, Transform anchor){
        UpdateDisplay (buildingData);
        Show (anchor as RectTransform);
    }

    private void UpdateDisplay (BalancingBuilding buildingData)
    {
        nameText.text = GameMaster.Instance.LocaManager.GetLocalisedString (buildingData);

        // Deco buildings hide the count; others show placed over available, e.g. 2 placed of 5
        // allowed reads "2/5".
        if(buildingData.category != GlobalNames.Buildings.Category.deco_buildings.ToString()){
            amountText.enabled = true;
            amountText.text = GameMaster.Instance.BuildingManager.GetPlacedCount(buildingData.Asset_id).ToString()
            +"/"+GameMaster.Instance.BuildingManager.GetAvailableCount(buildingData.Asset_id).ToString();
        }else{
            amountText.enabled = false;
        }


        descriptionText.text = GameMaster.Instance.LocaManager.GetLocalisedDescription(buildingData);

        // Build time comes from level 1's build action; zero or less hides the whole time group
        // rather than showing an empty timer.
        int timeSeconds = buildingData.levels[1].actions["build"].time;
        if (timeSeconds > 0) {
            TimeDisplayGroup.gameObject.SetActive(true);
            timeText.text = TimeHelper.GetFormattedTimeString (timeSeconds);
        } else {
            TimeDisplayGroup.gameObject.SetActive(false);
        }
    }
}
