/*
 * Seasonal quest window for a build-style quest. Awake wires the accept button to Claim and
 * creates two item pools. Show runs the seasonal base first, which starts the countdown, and then
 * fills requirement and reward rows from the quest. Claim passes the quest to ClaimCompleted at
 * the button's position and closes the frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Seasonal variant of the village quest window; it adds the seasonal countdown and broadcasts
/// another message name.
/// </summary>
public class GUIFrameWindowQuestInfoSeasonalConstruct : GUIFrameWindowQuestInfoSeasonal
{
	public Button acceptButton;

	public Transform requirementPanel;

	public ImageTextItem DummyRequirement;

	private ItemPool<ImageTextItem, BalancingRequirement> requirementPool;

	public Transform rewardPanel;

	public InventoryItemDisplayController DummyGoodReward;

	private ItemPool<InventoryItemDisplayController, BalancingRequirement> rewardPool;

	public override void Awake()
	{
		sendOpenCloseMessages = false;
		// Listeners added by code are cleared first so that Claim is the only runtime listener on
		// the button.
		acceptButton.onClick.RemoveAllListeners();
		acceptButton.onClick.AddListener(Claim);
		// Both pools take the inspector dummies under their panels and are pre-filled before
		// base.Awake runs.
		requirementPool = new ItemPool<ImageTextItem, BalancingRequirement>(DummyRequirement, requirementPanel, 5);
		requirementPool.PreFill(5);
		rewardPool = new ItemPool<InventoryItemDisplayController, BalancingRequirement>(DummyGoodReward, rewardPanel, 5);
		rewardPool.PreFill(3);
		base.Awake();
	}

	public void Show(QuestController quest)
	{
		base.Show(quest);
		// The accept button is visible only when the status string equals the name of
		// NotificationState.completed.
		acceptButton.gameObject.SetActive(quest.ServerData.status == NotificationState.completed.ToString());
		Messenger.Broadcast("buildingOpened_seasonal_square");
		FillGoods(quest);
	}

	private void Claim()
	{
        // The second argument is the inverse of is_repeatable: true only for a one-time quest.
        if(curQuest.ServerData.is_repeatable)
		    curQuest.ClaimCompleted(acceptButton.transform.position, false);
        else
            curQuest.ClaimCompleted(acceptButton.transform.position, true);
		Singleton<GUIController>.Instance.HideCurrentFrame();
	}

	private void FillGoods(QuestController quest)
	{
		if (quest.TotalTargetRequirements != null && quest.TotalTargetRequirements.Count > 0)
		{
			// ItemModifiers is set before each FillPool call so every row is styled as it is
			// filled; a missing or empty list goes in as null in Refill mode.
			requirementPool.ItemModifiers = SetRequirementData;
			requirementPool.FillPool(quest.TotalTargetRequirements, ItemPoolFillType.Refill);
		}
		else
		{
			requirementPool.ItemModifiers = SetRequirementData;
			requirementPool.FillPool((List<BalancingRequirement>)null, ItemPoolFillType.Refill);
		}
		if (quest.Rewards != null && quest.Rewards.Count > 0)
		{
			rewardPool.ItemModifiers = SetRewardData;
			rewardPool.FillPool(quest.Rewards, ItemPoolFillType.Refill);
		}
		else
		{
			rewardPool.ItemModifiers = SetRewardData;
			rewardPool.FillPool((List<BalancingRequirement>)null, ItemPoolFillType.Refill);
		}
	}

	private void SetRequirementData(ImageTextItem goodPanel, BalancingRequirement good)
	{
		if (curQuest == null)
		{
			return;
		}
		// The row reads completed / required, both with N0 grouping, for example 1,250 / 2,000;
		// the icon is looked up as "spr_" plus the reference.
		goodPanel.text.text = curQuest.GetCompletedAmount(good).ToString("N0") + " / " + good.amount.ToString("N0");
		goodPanel.image.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + good.reference);
	}

	private void SetRewardData(InventoryItemDisplayController goodPanel, BalancingRequirement good)
	{
		goodPanel.DisplayReward(good);
	}
}
