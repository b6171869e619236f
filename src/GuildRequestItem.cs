/*
 * Shows one trade request slot, which is locked, empty with an add button, or holding an open
 * request. The owning panel sets the state through IsLocked, Occupy and Clear. Clicking an
 * occupied slot asks the panel to cancel the request by its id.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildRequestItem : MonoBehaviour
{
    public GuildTradePanel tradePanel;

	public GameObject ItemIcon;
	
	public GameObject LockedIcon;

	public Text RequestedText;

    private bool isOccupied;

    private bool isLocked = true;

    private ImageTextItem item;

    private Button addButton;

	private int requestID = -1;

	public bool IsLocked
	{
		get
		{
			return isLocked;
		}
		set
		{
			isLocked = value;
			LockedIcon.SetActive(value);
			ItemIcon.SetActive(!value);
			RequestedText.gameObject.SetActive(!value);

			// An occupied slot keeps its add button off even when it is unlocked.
			if(!IsOccupied)
				addButton.enabled = !value;
		}
	}

	public bool IsOccupied
	{
		get
		{
			return isOccupied;
		}
		private set
		{
			isOccupied = value;
			ItemIcon.SetActive(value);
			RequestedText.gameObject.SetActive(value);
			// The add button is enabled only while the slot is empty, so an occupied slot offers
			// cancel instead of add.
			addButton.enabled = !value;
        }
	}

	private void Awake()
	{
        // Both components are found here, and the IsLocked and IsOccupied setters use addButton,
        // so this must run before either setter.
        item = GetComponent<ImageTextItem>();

        addButton = GetComponentInChildren<Button>(true);

		item.buttonComponent.onClick.AddListener(() => { CancelRequest(requestID); });
		addButton.onClick.AddListener(AddNewRequest);
    }

    public void Occupy(GuildTradeRequestData data)
    {
		IsOccupied = true;
        item.image.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + data.asset_id);
        item.text.text = data.amount.ToString("N0");
		// The id is kept for the cancel click; Clear sets it back to -1, which marks the slot as
		// holding no request.
		requestID = data.id;
    }

    public void Clear()
    {
        IsOccupied = false;
		requestID = -1;
    }

	private void AddNewRequest()
	{
	}

	private void CancelRequest(int requestID)
	{
		tradePanel.CancelRequest(requestID);
	}
}
