/*
 * Lets the player pick one good and an amount, either to contribute it to the current guild quest
 * or to salvage it from storage for soft currency. Each of the two Display methods sets the mode
 * flag, title, button label, return window and accept handler, then fills the shared item pool
 * through DisplayContributeItem. Clicking an entry passes its good to the amount selector, and the
 * selector's change event sets the displayed cost. Accepting updates the local inventory at once
 * and posts to the server. On failure the change is undone; on success the list is rebuilt for
 * whichever mode the window is in when the reply arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using System;
using Decimal = System.Decimal;

public class GUIFrameWindowSelectGoods : GUIFrameWindow
{
	[Header("Content")]
	public ScrollRect Scroll;
	public Transform ItemsContent;
	public StorageGood DummyItem;
	public GoodAmountSelector goodAmountSelector;
	public GameObject CostPanel;
    public UnityEngine.UI.Text CostText;
    public Image costIcon;

	/// <summary>
	/// Both modes share this pool, and each Display method resets its modifier before refilling it,
	/// so every fill redraws the entries for the current mode.
	/// </summary>
	private ItemPool<StorageGood, BalancingRequirement> itemPool;

    /// <summary>
    /// Set by the last Display call and read both by the cost handler and by the server callbacks,
    /// so a reply refreshes the mode that is active when it arrives.
    /// </summary>
    private bool isInSalvageWindow;
    private int currentCost;
    /// <summary>
    /// The window ShowParentWindow returns to; null in salvage mode, which makes it close the
    /// current frame instead.
    /// </summary>
    private GUIFrameWindow caller;

    /// <summary>
    /// Setting this also writes the value with N0 formatting, so 12500 appears as 12,500 in an
    /// English culture.
    /// </summary>
    private int CurrentCost
    {
        get
        {
            return currentCost;
        }
        set
        {
            currentCost = value;
            CostText.text = currentCost.ToString("N0");
        }
    }

    public override void Awake()
	{
        // Subscribed once here and removed in OnDestroy, so the cost follows every selection or
        // amount change in either mode.
        goodAmountSelector.OnGoodOrAmountChanged += GoodOrAmountChanged;
        itemPool = new ItemPool<StorageGood, BalancingRequirement>(DummyItem, ItemsContent, 5);
		// Ten entries are created up front and stay hidden until a later FillPool uses them.
		itemPool.PreFill(10);
        itemPool.HideAll();
        itemPool.maxItems = 20;
        base.Awake();
	}

    private void OnDestroy()
    {
        goodAmountSelector.OnGoodOrAmountChanged -= GoodOrAmountChanged;
    }

    public void DisplayGuildContribute()
    {
        isInSalvageWindow = false;
        title.text = GameMaster.Instance.LocaManager.GetLocalisedString("gui", "select_items_contribute_header");
        goodAmountSelector.buttonLabel.text = GameMaster.Instance.LocaManager.GetLocalisedString("gui", "select_items_contribute_btn");
        // Contribute mode is opened from the guild window, so ShowParentWindow goes back there.
        caller = GUIController.Instance.frames.guildWindow;
        var guildQuest = GameMaster.Instance.QuestManager.CurrentGuildQuest;
        // The cost panel is hidden because contributing earns nothing; GoodOrAmountChanged also
        // keeps the cost at 0 in this mode.
        CostPanel.SetActive(false);

        // order items so that items the user doesn't possess yet are at the end of the list
        var presentItems = new List<BalancingRequirement>();
        var missingItems = new List<BalancingRequirement>();
        // Requirements with an amount of 0 or less are skipped, and each group keeps the quest's
        // order, so owned A, missing B and owned C become A, C, B.
        foreach (var req in guildQuest.TotalTargetRequirements)
        {
            if (req.amount > 0)
            {
                if (GameMaster.Instance.Inventory[req.reference] > 0)
                {
                    presentItems.Add(req);
                }
                else
                {
                    missingItems.Add(req);
                }
            }
        }
        presentItems.AddRange(missingItems);

        // Clearing before adding leaves exactly one modifier, so opening the window again does not
        // run DisplayContributeItem several times per entry.
        itemPool.ItemModifiers = null;
        itemPool.ItemModifiers += DisplayContributeItem;

        itemPool.FillPool(presentItems);

        // Plain assignment replaces the salvage handler, and the quest is captured now, so a later
        // accept contributes to this quest object.
        goodAmountSelector.OnAcceptButtonClicked = () =>
       {
           ContributeSelected(guildQuest);
       };

        // Show clears the selection, so no good is chosen until the player clicks an entry.
        Show();
    }

    public void DisplayStorageSalvage()
    {
        isInSalvageWindow = true;

        title.text = GameMaster.Instance.LocaManager.GetLocalisedString("gui", "select_items_recycle_header");
        goodAmountSelector.buttonLabel.text = GameMaster.Instance.LocaManager.GetLocalisedString("gui", "select_items_recycle_btn");
        // With no caller, ShowParentWindow closes the current frame.
        caller = null;

        CostPanel.SetActive(true);

        // Salvage uses the same entry display, so each good shows the amount the player owns.
        itemPool.ItemModifiers = null;
        itemPool.ItemModifiers += DisplayContributeItem;

        RefillSalvagePool();

        goodAmountSelector.OnAcceptButtonClicked = () =>
        {
            SalvageSelected();
        };

        Show();
    }

    private void RefillSalvagePool()
    {
        // list all goods that are visible in inventory
        var reqs = new List<BalancingRequirement>();
        // Lists only goods the player holds that are found in the balancing asset table and are
        // marked visible in inventory, each with its whole owned count as the amount.
        foreach (var id in GameMaster.Instance.Inventory.Keys)
        {
            BalancingAsset asset;
            if (GameMaster.Instance.Inventory[id]>0 && GameMaster.Instance.Balancing.asset_ids.TryGetValue(id, out asset) && asset.visible_in_inventory)
                reqs.Add(new BalancingRequirement
                {
                    reference = id,
                    amount = GameMaster.Instance.Inventory[id]
                });
        }

        itemPool.FillPool(reqs);

        // Runs after the fill, so Items[0] already holds the first listed good.
        ResetSalvageSelection(reqs.Count);
    }

    private void ResetSalvageSelection(int totalGoodsCount)
    {
        // Keeps the current good if the player still owns some of it after the last salvage,
        // otherwise selects the first listed entry; with an empty list the selection is cleared.
        if (totalGoodsCount > 0)
        {
            if (goodAmountSelector.SelectedGood != null && GameMaster.Instance.Inventory[goodAmountSelector.SelectedGood.asset_id] > 0)
                goodAmountSelector.SelectedGood = goodAmountSelector.SelectedGood;
            else
                goodAmountSelector.SelectedGood = itemPool.Items[0].GoodData;
        }
        else
            goodAmountSelector.SelectedGood = null;
    }

    /// <summary>
    /// Both modes use this: it shows the owned count rather than the requested amount, and it
    /// disables entries the player holds none of.
    /// </summary>
    private void DisplayContributeItem(StorageGood item, BalancingRequirement req)
    {
        var localCount = GameMaster.Instance.Inventory[req.reference];
        item.GoodData = GameMaster.Instance.Balancing.all_events_and_goods[req.reference];
        item.text.gameObject.SetActive(true);
        item.text.text = localCount.ToString("N0");
        item.buttonComponent.interactable = localCount > 0;
        // Pooled entries are reused on every fill, so old click listeners are removed before
        // adding the one that selects this entry's good.
        item.buttonComponent.onClick.RemoveAllListeners();
        item.buttonComponent.onClick.AddListener(() =>
        {
            goodAmountSelector.SelectedGood = item.GoodData;
        });
    }

    /// <summary>
    /// The salvage cost is the amount times the per-unit salvage cost, so 4 units at 25 each give
    /// 100; contribute mode always shows 0.
    /// </summary>
    private void GoodOrAmountChanged(Producable good, int amount)
    {
        if (isInSalvageWindow)
        {
            CurrentCost = amount * GermanTownHelper.GetSalvageCost(good);
        }
        else
        {
            CurrentCost = 0;
        }
    }

    private List<BalancingRequirement> LoadNextGoods()
    {
        if (itemPool.ItemsAdded >= GameMaster.Instance.Balancing.all_events_and_goods.Count)
            return null;

        var goodset = new List<BalancingRequirement>();

        var allgoods = new Producable[GameMaster.Instance.Balancing.all_events_and_goods.Count];
        GameMaster.Instance.Balancing.all_events_and_goods.Values.CopyTo(allgoods, 0);
        for (int i = 0; i < 12 && i + itemPool.ItemsAdded < allgoods.Length; ++i)
        {
            goodset.Add(new BalancingRequirement
            {
                reference = allgoods[itemPool.ItemsAdded + i].asset_id
            });
        }

        return goodset;
    }

    private void ContributeSelected(QuestController guildQuest)
    {
        // The same requirement, holding the selected good and amount, is used to deduct now and to
        // restore on failure.
        BalancingRequirement contributeRequirement = goodAmountSelector.CreateBalancingRequirementFromSelectedGood();

        // Deducts before the server answers so the inventory updates at once; the negative action
        // undoes the same requirement by passing false.
        GameMaster.Instance.Inventory.ExecuteRequirement(contributeRequirement, true);

        WWWForm form = new WWWForm();
        // Sends the quest id, the good, the amount and the quest category as a string under the
        // server's quest[...] form keys.
        form.AddField("quest[id]", guildQuest.ServerData.id);
        form.AddField("quest[asset_id]", contributeRequirement.reference);
        form.AddField("quest[amount]", contributeRequirement.amount);
        form.AddField("quest[category]", guildQuest.category.ToString());

        ServerRequest request = new ServerRequest("gamestate/quests/contribute");
        request.form = form;
        request.negativeAction += (a) =>
        {
            GameMaster.Instance.Inventory.ExecuteRequirement(contributeRequirement, false);
        };

        // On success the list is rebuilt from the new inventory; in contribute mode
        // DisplayGuildContribute also re-reads the quest and calls Show, which clears the
        // selection.
        request.positiveAction += () =>
        {
            if (isInSalvageWindow)
            {
                RefillSalvagePool();
            }
            else
            {
                DisplayGuildContribute();
            }
        };
        request.Send();
    }

    private void SalvageSelected()
    {
        var contributeRequirement = goodAmountSelector.CreateBalancingRequirementFromSelectedGood();

        var earnSoftRequirement = new BalancingRequirement
        {
            amount = this.CurrentCost,
            reference = "soft"
        };

        // update client inventory
        GameMaster.Instance.Inventory.ExecuteRequirement(contributeRequirement, true);
        // Soft currency is credited at once, and the cost icon's screen position is passed to
        // ClaimReward.
        GameMaster.Instance.Inventory.ClaimReward(earnSoftRequirement, costIcon.transform.position);

        // send request to server
        WWWForm form = new WWWForm();
        form.AddField("asset_id", contributeRequirement.reference);
        form.AddField("amount", contributeRequirement.amount);

        ServerRequest request = new ServerRequest("gamestate/salvage");
        request.form = form;
        // On failure the goods are restored with false, in the same way as the contribute
        // rollback.
        request.negativeAction += (a) =>
        {
            GameMaster.Instance.Inventory.ExecuteRequirement(contributeRequirement, false);
            // revert the soft add too
            GameMaster.Instance.Inventory.ExecuteRequirement(earnSoftRequirement, true);
        };

        request.positiveAction += () =>
        {
            if (isInSalvageWindow)
            {
                RefillSalvagePool();
            }
            else
            {
                DisplayGuildContribute();
            }
        };
        request.Send();
    }

    /// <summary>
    /// Returns to the guild window if the window was opened from it, otherwise closes the current
    /// frame.
    /// </summary>
    public void ShowParentWindow()
    {
        if (caller != null)
        {
            caller.Show();
        }
        else
        {
            GUIController.Instance.HideCurrentFrame();
        }
    }

    public override void Show()
	{
        base.Show();
        // Runs after base.Show, so every opening starts with no good selected.
        goodAmountSelector.SelectedGood = null;
    }

    public override void Hide()
    {
        base.Hide();
    }

}
