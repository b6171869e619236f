/*
 * Level-up window. SetRewards loads a BalancingLevelEarn into two pools: item rewards in one, and
 * unlocked goods, events and buildings in the other. Show cancels the delayed quest fetch,
 * disables the background close button, spawns flower effects and hooks the accept button. Hide
 * claims the token and item rewards, fetches quests, moves the effect anchors onto the
 * GUIController and re-enables background close. SetRewards must run before the window is hidden.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class GUIFrameWindowLevelUp : GUIFrameWindow
{
    // =========================================================================
    // INSPECTOR ASSIGNED

    public Text description;

    public RectTransform contentPanelUnlock;
    public InventoryItemDisplayController DummyGoodUnlock;

    public RectTransform contentPanelRewards;
    public InventoryItemDisplayController DummyGoodReward;
    
    // =========================================================================
    // PRIVATE MEMBERS

    private BalancingLevelEarn earn;

    /// <summary>
    /// Goods, events and buildings share the unlocks pool. The rewards pool holds only items.
    /// </summary>
    private ItemPool<InventoryItemDisplayController, BalancingRequirement> goodPoolUnlocks;
    private ItemPool<InventoryItemDisplayController, BalancingRequirement> goodPoolRewards;

    // =========================================================================

    public Button acceptButton;

    public List<Transform> flowerFXAnchors;
    
    public override void Awake()
    {
        base.Awake();


        goodPoolUnlocks = new ItemPool<InventoryItemDisplayController, BalancingRequirement>(DummyGoodUnlock, contentPanelUnlock, 5);
        // The unlocks pool is prefilled with five items and the rewards pool with three.
        goodPoolUnlocks.PreFill(5);

        goodPoolRewards = new ItemPool<InventoryItemDisplayController, BalancingRequirement>(DummyGoodReward, contentPanelRewards, 5);
        goodPoolRewards.PreFill(3);
    }

    // =========================================================================
    
    public void SetRewards(BalancingLevelEarn earn, string level)
    {
        // Both pools are cleared first, so a level without items or unlocks shows no entries left
        // from an earlier level.
        goodPoolUnlocks.DeactivateAllItems();
        goodPoolRewards.DeactivateAllItems();

        this.earn = earn;
        
        // The level string is inserted into the localised body text.
        description.text = string.Format(GameMaster.Instance.LocaManager.GetLocalisedString("#gui.level_up_body_1"), level);

        // Fill in rewards
        if (earn.item != null)
        {
            // earn.item is copied into a List before it is handed to the pool.
            List<BalancingRequirement> tempGoods = new List<BalancingRequirement>();
            foreach (BalancingRequirement br in earn.item)
            {
                tempGoods.Add(br);
            }

            // The rewards modifier is assigned with "=", so repeated SetRewards calls do not stack
            // delegates.
            goodPoolRewards.ItemModifiers = SetItemRewardData;
            goodPoolRewards.FillPool(tempGoods, ItemPoolFillType.Refill);
        }

        // Fill in goods unlocked
        if (earn.unlocked_goods != null)
        {
            List<BalancingRequirement> goods = new List<BalancingRequirement>();
            foreach (string good in earn.unlocked_goods)
            {
                goods.Add(new BalancingRequirement { reference = good});
            }

            // Each unlock category adds its own display method, fills the pool and removes the
            // method, so the next category's fill does not also run it.
            goodPoolUnlocks.ItemModifiers += SetGoodUnlockData;
            // Goods use Refill, while events and buildings use Additive into the same pool after
            // them.
            goodPoolUnlocks.FillPool(goods, ItemPoolFillType.Refill);
            goodPoolUnlocks.ItemModifiers -= SetGoodUnlockData;
        }

        // Fill in events unlocked
        if (earn.unlocked_events != null)
        {
            List<BalancingRequirement> events = new List<BalancingRequirement>();
            foreach (string evt in earn.unlocked_events)
            {
                events.Add(new BalancingRequirement { reference = evt });
            }

            goodPoolUnlocks.ItemModifiers += SetEventUnlockData;
            goodPoolUnlocks.FillPool(events, ItemPoolFillType.Additive);
            goodPoolUnlocks.ItemModifiers -= SetEventUnlockData;
        }

        // Fill in buildings unlocked
        if (earn.unlocked_buildings != null)
        {
            List<BalancingRequirement> buildings = new List<BalancingRequirement>();
            foreach (BalancingBuildingUnlock building in earn.unlocked_buildings)
            {
                // The category and asset ID are packed as "category.asset_id", with the stage in
                // amount; SetBuildingUnlockData splits them apart again. For example, category
                // "houses", asset "mill", stage 2 gives "houses.mill" with amount 2.
                buildings.Add(new BalancingRequirement { reference = building.category + '.' + building.asset_id, amount = building.stage });
            }

            goodPoolUnlocks.ItemModifiers += SetBuildingUnlockData;
            goodPoolUnlocks.FillPool(buildings, ItemPoolFillType.Additive);
            goodPoolUnlocks.ItemModifiers -= SetBuildingUnlockData;
        }
    }

    // =========================================================================

    public override void Show()
    {
        // The delayed quest fetch is cancelled while the window is open, and Hide fetches quests
        // once it closes.
        GameMaster.Instance.QuestManager.CancelFetchQuestsDelayed();

        base.Show();

        // With the background close button off, the window closes through the accept button or
        // other code, not by a background tap.
        Singleton<GUIController>.Instance.backgroundCloseButton.interactable = false;

        SpawnFlowerFX();

        acceptButton.onClick.AddListener(Singleton<GUIController>.Instance.HideCurrentFrame);
    }

    // =========================================================

    private void SpawnFlowerFX()
    {
        foreach (Transform flowerFXAnchor in flowerFXAnchors)
        {
            // The prefab is looked up for every anchor and instantiated at the anchor's position
            // as its child.
            GameObject fx = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<GameObject>("pref_fx_levelup");

            Instantiate(fx, flowerFXAnchor.transform.position, Quaternion.identity, flowerFXAnchor);
        }
    }

    /// <summary>
    /// The caller must have run SetRewards first.
    /// </summary>
    private void ClaimRewards()
    {
        // Claim token rewards
        GameMaster.Instance.Inventory.ClaimRewards(earn.token, contentPanelRewards.position);

        // notify analytics about hard currency added
        // A level without item rewards has earn.item null.
        foreach (BalancingRequirement reward in earn.item ?? new BalancingRequirement[0])
        {
            // Each "hard" item is reported to analytics before the items are claimed.
            if (reward.reference == "hard")
            {
                Messenger.Broadcast<int, CyviVel.AnalyticsManager.HARDCURRENCYEARNEDCONTEXT>("hardCurrencyEarned", reward.amount, CyviVel.AnalyticsManager.HARDCURRENCYEARNEDCONTEXT.LevelUp);
            }
        }

        // Claim reward!
        GameMaster.Instance.Inventory.ClaimRewards(earn.item, contentPanelRewards.position);
    }

    public override void Hide()
    {
        // The listener removal matches the one added in Show, because the delegates compare equal.
        acceptButton.onClick.RemoveListener(Singleton<GUIController>.Instance.HideCurrentFrame);
        
        ClaimRewards();

        GameMaster.Instance.QuestManager.FetchNewQuests();

        // Each anchor is moved, together with the effects spawned under it, out of this window and
        // onto the GUIController's transform.
        foreach (Transform flowerFXAnchor in flowerFXAnchors)
        {
            flowerFXAnchor.SetParent(Singleton<GUIController>.Instance.transform);
        }

        Singleton<GUIController>.Instance.backgroundCloseButton.interactable = true;

        base.Hide();
    }

    // =========================================================================

    private void SetItemRewardData(InventoryItemDisplayController goodPanel, BalancingRequirement br)
    {
        goodPanel.DisplayReward(br);
    }

    private void SetGoodUnlockData(InventoryItemDisplayController goodPanel, BalancingRequirement br)
    {
        goodPanel.DisplayGoodEventUnlock(br, GameMaster.Instance.LocaManager.GetLocalisedString("goods", br.reference));
    }

    private void SetEventUnlockData(InventoryItemDisplayController goodPanel, BalancingRequirement br)
    {
        goodPanel.DisplayGoodEventUnlock(br, GameMaster.Instance.LocaManager.GetLocalisedString("events", br.reference));
    }

    private void SetBuildingUnlockData(InventoryItemDisplayController goodPanel, BalancingRequirement br)
    {
        string[] names = br.reference.Split('.');
        // The first part selects the localisation table and the second is both the asset ID and
        // the key.
        goodPanel.DisplayBuildingUnlock(names[1], br.amount, GameMaster.Instance.LocaManager.GetLocalisedString(names[0], names[1]));
    }

}
