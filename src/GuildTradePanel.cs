/*
 * Holds the guild trade tab's data in two dictionaries keyed by request id: the player's own open
 * requests, and requests from others that the player can fill. Show places the open requests in
 * the fixed slot array, leaves the next slot empty for a new request and locks the rest. It then
 * refills the pool of requests from others. Adding an open request charges its price in soft
 * currency, and cancelling it after confirmation gives the price back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class GuildTradePanel : WindowTab
{
    private Dictionary<int, GuildTradeRequestData> openRequests = new Dictionary<int, GuildTradeRequestData>();

    private Dictionary<int, GuildTradeRequestData> requestedItems = new Dictionary<int, GuildTradeRequestData>();

    /// <summary>
    /// Ids come from NextTradeRequestID, which returns the current value and then increments it,
    /// giving 0, 1, 2 and so on.
    /// </summary>
    private int nextRequestID;

    public GUIFrameWindowSelectGoods requestPanel;

    public Transform RequestedContent;
    public GuildRequestedItem DummyRequested;
    private ItemPool<GuildRequestedItem, GuildTradeRequestData> requestedItemsPool;

    public GuildRequestItem[] RequestItems;


    public int NextTradeRequestID
    {
        get
        {
            return nextRequestID++;
        }
    }

	private void Awake()
	{
        // Fills requestedItems with two fixed entries, which get ids 0 and 1.
        GuildTradeRequestData dummyReqData = new GuildTradeRequestData
        {
            id = NextTradeRequestID,
            amount = 3,
            asset_id = "bun",
            price = 30
        };
        requestedItems.Add(dummyReqData.id, dummyReqData);

        dummyReqData = new GuildTradeRequestData
        {
            id = NextTradeRequestID,
            amount = 5,
            asset_id = "egg",
            price = 75
        };
        requestedItems.Add(dummyReqData.id, dummyReqData);

        requestedItemsPool = new ItemPool<GuildRequestedItem, GuildTradeRequestData>(DummyRequested, RequestedContent, 2);
        requestedItemsPool.PreFill(2);
        requestedItemsPool.ItemModifiers += DisplayRequestedItem;
    }

	public override void Show()
	{
		base.Show();

		int counter = 0;
		// Open requests fill the slots from index 0, in dictionary order.
		foreach(var data in openRequests.Values)
		{
			RequestItems[counter].Occupy(data);
			counter++;
		}

		for(; counter < RequestItems.Length; counter++)
		{
			// Only the first slot after the open requests is cleared for a new request, and later
			// slots are locked, so with 2 open requests and 4 slots, slot 2 is empty and slot 3 is
			// locked.
			if (counter == openRequests.Count)
        		RequestItems[counter].Clear();
			else
				RequestItems[counter].IsLocked = true;
		}

		var requestList = new List<GuildTradeRequestData>();
		requestList.AddRange(requestedItems.Values);
		requestedItemsPool.FillPool(requestList);
	}

    public void CancelRequest(int requestID)
    {
        GuildTradeRequestData data;
        // An unknown id only logs a warning.
        if(openRequests.TryGetValue(requestID, out data))
        {
            GUIController.Instance.frames.confirmationDialoge.Show(
                GUIFrameWindowConfirmation.WindowType.YesNo,
                "Cancel Request",
                "Do you really want to cancel this request?",
                () => {
                    // Yes removes the request and returns its price with false, the opposite flag
                    // to the charge in AddRequest; both answers reopen the guild window.
                    openRequests.Remove(requestID);
                    GameMaster.Instance.Inventory.ExecuteRequirement(new BalancingRequirement
                    {
                        amount = data.price,
                        reference = "soft"
                    }, false);
                    GUIController.Instance.frames.guildWindow.Show();
                },
                () => {
                    GUIController.Instance.frames.guildWindow.Show();
                }
            );
        }
        else
        {
            Debug.LogWarning("No such request found to cancel.");
        }
    }

    public void AddRequest(GuildTradeRequestData requestData)
    {
        // The price is charged in soft currency when the request is placed, and CancelRequest
        // gives it back.
        GameMaster.Instance.Inventory.ExecuteRequirement(new BalancingRequirement
        {
            amount = requestData.price,
            reference = "soft"
        }, true);
        openRequests.Add(requestData.id, requestData);
    }

    public void RemoveRequestedItem(int requestID)
    {
        // Removing an id that is not present does nothing.
        requestedItems.Remove(requestID);
    }

    private void DisplayRequestedItem(GuildRequestedItem item, GuildTradeRequestData data)
	{
		item.UpdateDisplay(data);
	}

}
