/*
 * Residence building window. Open sets the title to the building's localised name, shows the
 * frame, and then binds the child upgrade button to that building and this window.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GUIFrameWindowResidence : GUIFrameWindow
{
	public Text BuildingNameText;

	private UpgradeButton upgradeButton;

	public override void Awake()
	{
		this.upgradeButton = base.GetComponentInChildren<UpgradeButton>();
		base.Awake();
	}

	public void Open(BuildingController residence)
	{
		this.BuildingNameText.text = GameMaster.Instance.LocaManager.GetLocalisedString(residence.BalancingData);
		Show();
		upgradeButton.Setup(residence,this);
	}
}
