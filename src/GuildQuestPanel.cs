/*
 * Shows the current guild quest in detail: its title and description, its requirements with
 * completed amounts, and its rewards, each list drawn from its own item pool. UpdateQuestDisplay
 * runs on every Show and again when the quest's server data changes. It also connects the
 * contribute button to the select-goods window.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildQuestPanel : WindowTab
{
	public Text QuestName;

	public Text QuestDescription;

	public Transform RewardsContent;

	public ImageTextItem DummyReward;

	public Transform RequirementsContent;

	public ImageTextItem DummyRequirement;

	public Button ContributeButton;

	public GUIFrameWindowSelectGoods RequestPanel;

	public QuestControllerGuild currentQuest;

	private ItemPool<ImageTextItem, BalancingRequirement> rewardPool;

	private ItemPool<ImageTextItem, BalancingRequirement> reqPool;

	private void Awake()
	{
		rewardPool = new ItemPool<ImageTextItem, BalancingRequirement>(DummyReward, RewardsContent, 5);
		rewardPool.PreFill(2);
		rewardPool.ItemModifiers += DisplayQuestRewards;

		reqPool = new ItemPool<ImageTextItem, BalancingRequirement>(DummyRequirement, RequirementsContent, 5);
		reqPool.PreFill(3);
		reqPool.ItemModifiers += DisplayQuestItem;
	}

	public void UpdateQuestDisplay()
	{
        currentQuest = GameMaster.Instance.QuestManager.CurrentGuildQuest;
		if (currentQuest!=null)
		{
			// Subscribes to the quest that is current now; the handler removes this subscription
			// after it refreshes the display.
			currentQuest.OnServerDataChanged += OnQuestServerDataChangedHandler;

			// Listeners are removed first, so repeated updates leave only one contribute handler.
			ContributeButton.onClick.RemoveAllListeners();

			if (currentQuest != null)
			{
				QuestName.text = currentQuest.ServerData.title;
				QuestDescription.text = currentQuest.ServerData.description;
				reqPool.FillPool(currentQuest.TotalTargetRequirements);
				rewardPool.FillPool(currentQuest.Rewards);

				ContributeButton.onClick.AddListener(()=>GUIController.Instance.frames.selectItemsWindow.DisplayGuildContribute());
			}
		}
		else
		{
			Debug.LogWarning("No Guild Quest found");
		}
	}

	/// <summary>
	/// The display is refreshed once when the quest's server data changes, and then this handler
	/// removes itself from that quest. UpdateQuestDisplay subscribes again to the current guild
	/// quest, so the refresh continues for later changes.
	/// </summary>
	private void OnQuestServerDataChangedHandler()
	{
		// Stored before UpdateQuestDisplay replaces currentQuest, so the unsubscribe reaches the
		// quest that raised the event even if the current guild quest has changed.
		QuestControllerGuild changedQuest = currentQuest;
		UpdateQuestDisplay();
		changedQuest.OnServerDataChanged -= OnQuestServerDataChangedHandler;
	}

	public override void Show()
	{
		base.Show();

        UpdateQuestDisplay();
    }

    private void DisplayQuestItem(ImageTextItem item, BalancingRequirement req)
    {
        item.image.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + req.reference);
        // Shows the completed amount over the target with spaces around the slash, for example 3 /
        // 10; it reads currentQuest, so UpdateQuestDisplay must have set that first.
        item.text.text = currentQuest.GetCompletedAmount(req).ToString("N0") + " / " + req.amount.ToString("N0");
    }

    private void DisplayQuestRewards(ImageTextItem item, BalancingRequirement req)
    {
        item.image.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + req.reference);
        // Rewards show only their amount, with the sprite looked up as spr_ followed by the asset
        // reference.
        item.text.text = req.amount.ToString("N0");
    }
}
