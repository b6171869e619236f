/*
 * Holds the text and image references for one build menu entry and passes its building data
 * through to the attached item button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuildMenuItem : MonoBehaviour
{
  public Text title;
  public Text placedAmount;
  public Text placedAmountMax;
  public Text cost;
  public Image currencyIcon;
  public Image newImage;
  public BuildMenuItemButton itemButton;

  public BalancingBuilding BuildingData
  {
    get { return this.itemButton.buildingData; }
    set { this.itemButton.buildingData = value; }
  }
}
