/*
 * Fills and positions a tooltip for a producible good: its localized name, one row per material
 * under its GIVE action, and its production time. Rows come from a pool built in Awake from a
 * template row, and UpdateNeededGood fills each one. Show fills the content before the base class
 * positions the frame, so the screen bounds check uses the new size.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class NeededGoodInfo : MonoBehaviour {
	public Image GoodIcon;
	public Text AmountText;
}

public class ProductionGoodDescription : InfoDescription {
	public Text GoodNameText;
	public NeededGoodInfo NeededGoodDummy;
	public Transform NeededGoodsContentPanel;
	public Transform TimerPanel;
	public Text TimeNeededText;

	private ItemPool<NeededGoodInfo, BalancingRequirement> neededGoodPool;

	public override void Awake() {
		base.Awake();
		neededGoodPool = new ItemPool<NeededGoodInfo, BalancingRequirement>(NeededGoodDummy, NeededGoodsContentPanel, 5);
		neededGoodPool.ItemModifiers += UpdateNeededGood;
		// Two rows are created up front so the first show needs fewer new instances.
		neededGoodPool.PreFill(2);
	}

	public void Show(Producable good, RectTransform goodTransform) {
		UpdateDisplay(good);
		base.Show(goodTransform);
	}

	public override void Hide() {
		base.Hide();
	}

	private void UpdateDisplay(Producable good) {
		// A good without a category keeps the previous content, and Show still displays the frame.
		if(good.category == null) {
			Debug.LogError("Category of good is null");
			return;
		}
		GoodNameText.text = GameMaster.Instance.LocaManager.GetLocalisedString(good);

		List<BalancingRequirement> materials;
		if(good.actions.TryGetValue("GIVE", out materials)) {
			neededGoodPool.FillPool(materials);
		}
		else {
			// Without GIVE materials every pooled row is hidden.
			neededGoodPool.HideAll();
		}

		// A zero or negative time hides the timer panel.
		if(good.time > 0) {
			TimerPanel.gameObject.SetActive(true);
			TimeNeededText.text = TimeHelper.GetFormattedTimeString(good.time);
		}
		else {
			TimerPanel.gameObject.SetActive(false);
		}
	}

	private void UpdateNeededGood(NeededGoodInfo info, BalancingRequirement neededGood) {
		if(GameMaster.Instance.Balancing.all_events_and_goods.ContainsKey(neededGood.reference)) {
			// The text reads held/needed with group separators, e.g. 1,250/3,000; an unknown
			// reference leaves the row's previous text and icon.
			info.AmountText.text = GameMaster.Instance.Inventory[neededGood.reference].ToString("N0")+"/"+neededGood.amount.ToString("N0");
			Producable good = GameMaster.Instance.Balancing.all_events_and_goods[neededGood.reference];
			info.GoodIcon.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + good.asset_id);
		} else {
			Debug.LogWarning("Goods does not contain " + neededGood.reference);
		}
	}
}
