/*
 * Shows one request from other guild members that the player can fill: the wanted good, its amount
 * and the price paid in soft currency. UpdateDisplay fills the entry and enables its button only
 * when the player holds enough of the good. Clicking the button accepts the request through
 * AcceptRequest.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildRequestedItem : MonoBehaviour
{
	public GuildTradeRequestData RequestData {get; private set;}

    public GuildTradePanel tradePanel;

	public Text PriceText;

    public ImageTextItem item;

	private int price;

    private Button buttonComponent;

	public int Price
	{
		get
		{
			return price;
		}
		set
		{
			price = value;
			PriceText.text = price.ToString("N0");
		}
	}

	private void Awake()
	{
        buttonComponent = GetComponent<Button>();
        buttonComponent.onClick.AddListener(AcceptRequest);
	}

	public void UpdateDisplay(GuildTradeRequestData data)
	{
		RequestData = data;
		PriceText.text = data.price.ToString("N0");
        item.text.text = data.amount.ToString("N0");
		item.image.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_"+data.asset_id);

        // Needs at least the requested amount, so holding 4 eggs against a request for 5 leaves
        // the button disabled.
        buttonComponent.interactable = (GameMaster.Instance.Inventory[data.asset_id] >= data.amount);
    }

	private void AcceptRequest()
	{
		// Accepted once: the entry stays off until the panel is shown again.
		buttonComponent.interactable = false;
		// Takes the goods with true and grants the price with false, the same flag pairing
		// ContributeSelected uses to deduct and to restore.
		GameMaster.Instance.Inventory.ExecuteRequirement(new BalancingRequirement
		{
			amount = RequestData.amount,
			reference = RequestData.asset_id
		}, true);

		GameMaster.Instance.Inventory.ExecuteRequirement(new BalancingRequirement
		{
			amount = RequestData.price,
			reference = "soft"
		}, false);

		// Removed from the panel's dictionary, so the next Show no longer lists it.
		tradePanel.RemoveRequestedItem(RequestData.id);

        GUIController.Instance.frames.confirmationDialoge.Show(
			GUIFrameWindowConfirmation.WindowType.Accept,
			"Request Accepted",
			"You have successfully accepted a request!",
			null,
			null
		);
	}
}
