/*
 * Runs the build menu drawer: a pool of item buttons is created once and refilled each time a
 * category opens. InitButtons, started in Awake, sizes the pool to the largest category apart from
 * all_buildings and special_buildings, and it creates one button per frame; Show does nothing
 * until it is done. OpenCategory filters and sorts a category's buildings, binds them to buttons
 * from index 0 up, hides the rest and maps asset ids to buttons for ScrollToItem and
 * GetItemInCurrentCategory.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GUIFrameDrawerBuildMenu : GUIFrameDrawer
{
	public BuildMenuItem defaultButton;
	public Transform scrollViewContents;
	public Transform buildItemAnchorForeground;
	public ScrollRect scroll;
	public BuildingDescription description;

	private List<BuildMenuItem> _buildingButtons;
	private Dictionary<string, Dictionary<string, BalancingBuilding>> _cachedBuildingsBalancing;
	public ToggleGroup toggleGroup;

	private Toggle[] tabButtons;
	public Dictionary<string, BuildMenuItem> _buildingButtonsForCurrentCategory = new Dictionary<string, BuildMenuItem> ();
	public Dictionary<GlobalNames.Buildings.Category, BuildMenuCategoryTab> _categoryTabs = new Dictionary<GlobalNames.Buildings.Category, BuildMenuCategoryTab>();
	public System.Action<GlobalNames.Buildings.Category> OnCategoryChanged;

	public int currentItemCount;

	private bool buttonsAreInitialised = false;

	public override void Awake ()
	{
		base.Awake ();
		StartCoroutine (InitButtons ());
	}

	IEnumerator InitButtons ()
	{
		var parentPanel = scroll.GetComponent<RectTransform> ();

		// With no balancing loaded, no buttons are created, yet the tab list is still read and the
		// menu is marked ready.
		if (GameMaster.Instance != null && GameMaster.Instance.Balancing != null) {
			_cachedBuildingsBalancing = GameMaster.Instance.Balancing.buildings;

			var allCategories = System.Enum.GetNames (typeof(GlobalNames.Buildings.Category));
			int max = 0;

			foreach (var c in allCategories) {
				if (c == GlobalNames.Buildings.Category.all_buildings.ToString ()) {
					continue;
				}
				if (c == GlobalNames.Buildings.Category.special_buildings.ToString ()) {
					continue;
				}

				// Each category counted here must have an entry in the balancing buildings table;
				// e.g. counts 4, 9 and 6 give a pool of 9 buttons.
				if (_cachedBuildingsBalancing [c].Count > max) {
					max = _cachedBuildingsBalancing [c].Count;
				}
			}

			_buildingButtons = new List<BuildMenuItem> (max);

			for (int i = 0; i < max; i++) {
				var go = Instantiate (defaultButton.gameObject);
				go.transform.SetParent (scrollViewContents.transform, false);
				var item = go.GetComponent<BuildMenuItem> ();
				item.itemButton.Scroll = scroll;
				item.itemButton.description = description;
				item.itemButton.ParentPanel = parentPanel;
				_buildingButtons.Add (item);
				yield return new WaitForEndOfFrame ();
			}

			Destroy (defaultButton.gameObject);
		}

		tabButtons = toggleGroup.GetComponentsInChildren<Toggle> ();
		buttonsAreInitialised = true;
	}

	public override void Show ()
	{
		if (!this.buttonsAreInitialised) {
			return;
		}

		base.Show ();

		// Every Show selects the first tab and opens production_buildings, dropping the previous
		// category and scroll; ShowWhereLeftOff keeps them.
		tabButtons [0].isOn = true;
		for(int i =1; i < tabButtons.Length; i++){
			tabButtons[i].isOn = false;
		}

		OpenCategory (GlobalNames.Buildings.Category.production_buildings);
		if (scroll.horizontalNormalizedPosition < 0) {
			scroll.horizontalNormalizedPosition = 0;
		}
		if (scroll.horizontalNormalizedPosition > 1) {
			scroll.horizontalNormalizedPosition = 1;
		}
	}

	public void ShowWhereLeftOff(){
		base.Show ();
	}

	public void OpenCategory (GlobalNames.Buildings.Category category)
	{
		int openbuttonCounter = 0;

		_buildingButtonsForCurrentCategory.Clear ();

		List<BalancingBuilding> availableBuildings = new List<BalancingBuilding> ();
		foreach (var building in _cachedBuildingsBalancing[category.ToString()].Values) {
			// A building qualifies when its level 1 defines a build action and at least one copy
			// is available to place.
			var dependenciesMet = _cachedBuildingsBalancing [building.category] [building.Asset_id]
				.levels [1].actions
				.ContainsKey ("build");
			var isUnlocked = GameMaster.Instance.BuildingManager.GetAvailableCount (building.Asset_id) > 0;
			if (dependenciesMet && isUnlocked) {
				availableBuildings.Add (building);
			}
		}

		System.Func<BalancingBuilding,int> sortByRequiredLevel = (o) => {
			return o.GetRequiredLevel ();
		};

		// Ordered by required level, then filtered by level 1's HAVE requirements, so button order
		// follows unlock order.
		foreach (var b in availableBuildings.OrderBy (sortByRequiredLevel)) {
			if (GameMaster.Instance.Inventory.CheckHaveRequirements (b.GetRequirements (1, "build", "HAVE"))) {
				BuildMenuItem buildingButton = _buildingButtons [openbuttonCounter];
				buildingButton.gameObject.SetActive(true);
				buildingButton.BuildingData = b;
				_buildingButtonsForCurrentCategory.Add (b.Asset_id, buildingButton);

				Sprite buildingSprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite> ("spr_" + b.Asset_id);
				buildingButton.itemButton.image.sprite = buildingSprite;
				// A red tint marks a missing sprite; white is set explicitly because a reused
				// button may still be red from an earlier building.
				if (buildingSprite == null) {
					buildingButton.itemButton.image.color = new Color(1,0,0);
				}else{
					buildingButton.itemButton.image.color = new Color(1,1,1);
				}

				// The soft cost reference is preferred, and the hard one is the fallback.
				BalancingRequirement buildCost = b.GetRequirement (1, "build", "GIVE", "soft");
				if (buildCost == null) {
					buildCost = b.GetRequirement (1, "build", "GIVE", "hard");
				}
				if (buildCost != null) {
					buildingButton.cost.text = buildCost.amount.ToString ("N0");
					buildingButton.currencyIcon.sprite = GameMaster.Instance.AssetBundleManager
						.GetResourceForAssetID<Sprite> ("spr_" + buildCost.reference);
				}else{
					Debug.LogWarning("No Cost for "+b.Asset_id +" found");
				}

				// The title object's name encodes category and asset id, e.g. category
				// production_buildings and id farm give "#production_buildings.farm".
				buildingButton.title.name = "#" + category + "." + b.Asset_id;
				buildingButton.title.text = GameMaster.Instance.LocaManager.GetLocalisedString (b);

				int builtAmount = GameMaster.Instance.BuildingManager.GetPlacedCount(b.Asset_id);
				if(builtAmount==0){
					buildingButton.newImage.sprite = GameMaster.Instance.AssetBundleManager
						.GetResourceForAssetID<Sprite> ("spr_" + "notification_new");
					buildingButton.newImage.enabled = true;
				}else{
					buildingButton.newImage.enabled = false;
				}

				buildingButton.placedAmount.enabled = false;
				buildingButton.placedAmountMax.enabled = false;
				// Counts show only for non-deco buildings with fewer than 1000 available; at 2
				// placed of 3 the regular label reads "2/3", and at 3 of 3 the max label shows it.
				if(b.category != GlobalNames.Buildings.Category.deco_buildings.ToString() && GameMaster.Instance.BuildingManager.GetAvailableCount(b.Asset_id) < 1000){
					int availableCount = GameMaster.Instance.BuildingManager.GetAvailableCount(b.Asset_id);
					var amountText = (builtAmount < availableCount)? buildingButton.placedAmount: buildingButton.placedAmountMax;
					amountText.enabled = true;
					amountText.text = builtAmount.ToString()+"/"+availableCount;
				}

				openbuttonCounter++;
			}
		}
		// This is the number of bound buttons; ScrollToItem divides by it, and the loop below
		// hides the unused rest.
		currentItemCount = openbuttonCounter;
		for (; openbuttonCounter < _buildingButtons.Count; openbuttonCounter++) {
			_buildingButtons [openbuttonCounter].gameObject.SetActive (false);
		}
		// Every category change starts scrolled to the left, and only then do listeners learn the
		// new category.
		scroll.horizontalNormalizedPosition = 0;
		if (OnCategoryChanged != null) {
			OnCategoryChanged (category);
		}
	}

	internal void RegisterTab (BuildMenuCategoryTab buildMenuCategoryTab)
	{
		// Dictionary.Add throws if a tab for the same category is already registered.
		_categoryTabs.Add(buildMenuCategoryTab.category, buildMenuCategoryTab);
	}

	public void ScrollToItem (string assetID)
	{
		if (currentItemCount > 0 && _buildingButtonsForCurrentCategory.ContainsKey (assetID)) {
			int index = _buildingButtons.IndexOf (_buildingButtonsForCurrentCategory [assetID]);
			// Bound buttons start at index 0, so the index is the item's place in the sorted
			// category; index 3 of 6 items gives 0.5.
			float position = (float)index / currentItemCount;
			scroll.horizontalNormalizedPosition = position;
		} else {
			Debug.LogWarning("Current category doesn't contain "+ assetID);
		}
	}

	public BuildMenuItem GetItemInCurrentCategory(string assetID)
	{
		// Returns null with a warning when the id is not bound in the category opened last.
		if (_buildingButtonsForCurrentCategory.ContainsKey (assetID)) {
			return _buildingButtonsForCurrentCategory [assetID];
		} else {
			Debug.LogWarning("Current category doesn't contain "+ assetID);
			return null;
		}
	}
}
