/*
 * Shows what the next level of a placed building needs, beside its upgrade button: an optional
 * required amount and the build cost with its currency icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingUpgradeDescription : InfoDescription
{
	Text levelText;
	Text costText;
	public Image costIcon;

	string plainLevelString;

	public override void Awake ()
	{
		base.Awake ();

		// Takes the first two Text children in hierarchy order, so the level label must come
		// before the cost label.
		Text[] texts = GetComponentsInChildren<Text> ();
		levelText = texts [0];
		costText = texts [1];
	}

	public override void Start ()
	{
		base.Start ();
	}

	public void Show (BuildingController building, RectTransform upgradeButton)
	{
		UpdateDisplay (building);
		Show (upgradeButton);
	}

    public override void Localize()
    {
        base.Localize();
        // Keeps the localised level text as a format template; UpdateDisplay puts the required
        // amount into its {0}, and it needs Localize to have run first.
        plainLevelString = levelText.text;
    }

    void UpdateDisplay(BuildingController building){
		var actions = building.BalancingData.levels[building.Level+1].actions["build"].req;

		if (actions.ContainsKey ("HAVE")) {
			levelText.gameObject.SetActive(true);
			levelText.text = string.Format (plainLevelString, actions["HAVE"][0].amount.ToString ("N0"));
		} else {
			levelText.gameObject.SetActive(false);
		}

		// Only the first GIVE requirement is shown, and its reference picks the "spr_" icon.
		var req = actions["GIVE"][0];
		costText.text = req.amount.ToString ("N0");
		costIcon.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite> ("spr_" + req.reference);
	}
}
