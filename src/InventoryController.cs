/*
 * Keeps the player's item counts as a string-to-int dictionary that also enforces a storage limit
 * and announces each accepted change. Fill loads the counts from server data, at construction and
 * again in ResyncWithServer, with a filling flag that lets every count through. After that, Add
 * and the indexer setter both send the change through TryAddStorage, which keeps StorageCount and
 * checks the Capacity entry. A refused change leaves the count alone and shows a storage-full
 * dialog. An accepted one broadcasts the new total and the change on per-item messenger events.
 * Requirement checks read counts through the indexer, and the execute and claim methods write
 * through it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.Events;

/// <summary>
/// Implements IDictionary but departs from Dictionary. Add on an existing key adds to its count
/// instead of throwing, and reading a missing key returns 0.
/// </summary>
public class InventoryController : IDictionary<string, int>
{
    private Dictionary<string, int> _dictionary;
    /// <summary>
    /// True only while Fill runs. During that time TryAddStorage accepts increases past capacity.
    /// </summary>
    private bool filling;

    /// <summary>
    /// Needs GameMaster.Instance.Balancing loaded first, because Fill and TryAddStorage read its
    /// asset_ids.
    /// </summary>
    public InventoryController(Dictionary<string, BalancingItem> balancingData)
    {
        Fill(balancingData);
    }

    /// <summary>
    /// Running sum of changes to items visible in the inventory; Remove and Clear take theirs off.
    /// </summary>
    public int StorageCount { get; private set; }

    /// <summary>
    /// Rebuilds the counts from scratch. It resets StorageCount first so Add can refill it; the
    /// server's counts are taken whole, even above the capacity.
    /// </summary>
    private void Fill(Dictionary<string, BalancingItem> balancingData)
    {
        StorageCount = 0;
        filling = true;

        // The old dictionary is replaced, so items missing from the new data disappear without any
        // broadcast.
        _dictionary = new Dictionary<string, int>();

        foreach (KeyValuePair<string, BalancingItem> item in balancingData)
        {
            BalancingAsset asset;
            // && binds tighter than ||, so an item is kept when its amount is positive, or when
            // its asset is known and marked stays_in_inventory. A zero entry for any other asset
            // is dropped.
            if (item.Value.amount > 0 || GameMaster.Instance.Balancing.asset_ids.TryGetValue(item.Value.asset_id, out asset) && asset.stays_in_inventory)
            {
                // Goes through Add, which counts the storage but refuses nothing while filling.
                Add(item.Key, item.Value.amount);
            }
        }
        filling = false;
    }

    #region IDictionary

    public ICollection<string> Keys
    {
        get
        {
            return _dictionary.Keys;
        }
    }

    public ICollection<int> Values
    {
        get
        {
            return _dictionary.Values;
        }
    }

    public int Count
    {
        get
        {
            return _dictionary.Count;
        }
    }

    public bool IsReadOnly
    {
        get
        {
            return false;
        }
    }

    void Awake()
    {
        _dictionary = new Dictionary<string, int>();
    }

    /// <summary>
    /// A requirement with no reference is logged and skipped, not thrown.
    /// </summary>
    public void Add(BalancingRequirement br)
    {
        if (br.reference != null)
        {
            Add(br.reference, br.amount);
        }
        else
        {
            Debug.LogError("Reference is null");
        }

    }

    /// <summary>
    /// Example: wood at 5, Add("wood", 3) stores 8, then broadcasts 8 on the absolute event and 3
    /// on the relative one. A negative value subtracts and always passes the storage check.
    /// </summary>
    public void Add(string key, int value)
    {

        if (TryAddStorage(key, value))
        {

            if (ContainsKey(key))
            {
                _dictionary[key] += value;
            }
            else
            {
                _dictionary.Add(key, value);
            }

            // Event names are the messenger prefix plus the key, so listeners subscribe per item,
            // as LevelManager does for xp.
            Messenger.Broadcast(GlobalNames.Messenger.inventoryAbsoluteUpdate + key, key, _dictionary[key]);
            Messenger.Broadcast<string, int>(GlobalNames.Messenger.inventoryRelativeUpdate + key, key, value);
        }
        else
        {
            ShowStorageFullDialog();
        }
    }

    public bool ContainsKey(string key)
    {
        return _dictionary.ContainsKey(key);
    }

    /// <summary>
    /// Frees the entry's storage; no broadcast.
    /// </summary>
    public bool Remove(string key)
    {
        // Reads through the indexer, which gives 0 for a missing key. Removing an absent key
        // therefore frees nothing and returns false.
        TryAddStorage(key, -this[key]);
        return _dictionary.Remove(key);
    }

    public bool TryGetValue(string key, out int value)
    {
        return _dictionary.TryGetValue(key, out value);
    }

    public void Add(KeyValuePair<string, int> item)
    {
        Add(item.Key, item.Value);
    }

    /// <summary>
    /// Empties without broadcasting. Capacity is gone as well, so TryAddStorage lets every increase
    /// through until Capacity is set again.
    /// </summary>
    public void Clear()
    {
        _dictionary.Clear();
        StorageCount = 0;
    }

    /// <summary>
    /// Dictionary implements the pair-based ICollection members explicitly, hence the casts.
    /// Contains needs both the key and the count to match.
    /// </summary>
    public bool Contains(KeyValuePair<string, int> item)
    {
        return ((ICollection<KeyValuePair<string, int>>)_dictionary).Contains(item);
    }

    public void CopyTo(KeyValuePair<string, int>[] array, int arrayIndex)
    {
        ((ICollection<KeyValuePair<string, int>>)_dictionary).CopyTo(array, arrayIndex);
    }

    /// <summary>
    /// Ignores item.Value and removes the key whatever its count.
    /// </summary>
    public bool Remove(KeyValuePair<string, int> item)
    {
        return Remove(item.Key);
    }

    public IEnumerator<KeyValuePair<string, int>> GetEnumerator()
    {
        return _dictionary.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return _dictionary.GetEnumerator();
    }

    public int this[string key]
    {
        get
        {
            // Missing keys read as 0, and the requirement checks and HasEnoughSpace rely on that.
            if (ContainsKey(key))
            {
                return _dictionary[key];
            }
            else
            {
                return 0;
            }

        }

        // The storage check uses the difference from the old count. Wood at 10 set to 4 is a
        // change of -6, which always passes and frees 6. For a new key the change is the whole
        // value. A refused set keeps the old count.
        set
        {
            int changedAmount;
            if (_dictionary.ContainsKey(key))
            {
                changedAmount = value - _dictionary[key];
            }
            else
            {
                changedAmount = value;
            }

            if (TryAddStorage(key, changedAmount))
            {
                _dictionary[key] = value;

                Messenger.Broadcast(GlobalNames.Messenger.inventoryAbsoluteUpdate + key, key, value);
                Messenger.Broadcast(GlobalNames.Messenger.inventoryRelativeUpdate + key, key, changedAmount);
            }
            else
            {
                ShowStorageFullDialog();
            }
        }
    }

    #endregion


    /// <summary>
    /// Only goods already held are reduced, by the full amount and without checking what is held.
    /// The result is not clamped at 0.
    /// </summary>
    internal void RemoveQuestGiveItems(List<BalancingRequirement> totalTargetRequirements)
    {
        foreach (BalancingRequirement br in totalTargetRequirements)
        {
            if (GameMaster.Instance.Balancing.goods.ContainsKey(br.reference))
            {
                if (ContainsKey(br.reference))
                {
                    this[br.reference] -= br.amount;
                }
            }
        }
    }

    /// <summary>
    /// A null collection counts as no requirements and passes. The loop stops at the first failed
    /// requirement.
    /// </summary>
    public bool CheckHaveRequirements(IEnumerable<BalancingRequirement> requirements)
    {
        if (requirements != null)
        {
            foreach (BalancingRequirement req in requirements)
            {
                if (!CheckHaveRequirement(req))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Checks every requirement rather than stopping, so failedRequirements lists each one that
    /// failed. The list is never null.
    /// </summary>
    public bool CheckHaveRequirements(IEnumerable<BalancingRequirement> requirements, out List<BalancingRequirement> failedRequirements)
    {
        failedRequirements = new List<BalancingRequirement>();
        if (requirements != null)
        {
            foreach (BalancingRequirement req in requirements)
            {
                if (!CheckHaveRequirement(req))
                {
                    failedRequirements.Add(req);
                }
            }
        }
        if (failedRequirements.Count > 0)
            return false;
        else
            return true;
    }

    /// <summary>
    /// The held count goes on the left of the operator. With reference lvl, operant "&gt;=", amount
    /// 5 and lvl at 4, this gives 4 &gt;= 5, which is false.
    /// </summary>
    public bool CheckHaveRequirement(BalancingRequirement requirement)
    {
        switch (requirement.operant)
        {
            case GlobalNames.Operator.Greater:
                return this[requirement.reference] > requirement.amount;
            case GlobalNames.Operator.GreaterEqual:
                return this[requirement.reference] >= requirement.amount;
            case GlobalNames.Operator.Less:
                return this[requirement.reference] < requirement.amount;
            case GlobalNames.Operator.LessEqual:
                return this[requirement.reference] <= requirement.amount;
            case GlobalNames.Operator.Equal:
                return this[requirement.reference] == requirement.amount;
            case GlobalNames.Operator.NotEqual:
                return (this[requirement.reference] != requirement.amount);
            default:
                Debug.LogError("No operator found for " + requirement.reference + " with amount " + requirement.amount);
                return false;
        }
    }

    /// <summary>
    /// Passes when at least the amount is held, whatever the requirement's operant says.
    /// </summary>
    public bool CheckGiveRequirement(BalancingRequirement req)
    {
        if (this[req.reference] >= req.amount)
            return true;
        else
            return false;
    }

    /// <summary>
    /// A null or empty reference logs a warning and fails instead of reaching the indexer.
    /// </summary>
    public bool CheckGiveRequirement(string reference, int amount)
    {

        if (string.IsNullOrEmpty(reference))
        {
            Debug.LogWarning("Reference of Balancing Requirement can't be empty");
            return false;
        }

        if (this[reference] >= amount)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Each requirement is applied on its own, so one refused by storage shows the dialog but does
    /// not stop the rest of the list.
    /// </summary>
    public void ExecuteRequirements(List<BalancingRequirement> requirements, bool isGiveRequirement = false)
    {
        if (requirements != null)
        {
            foreach (BalancingRequirement req in requirements)
            {
                ExecuteRequirement(req, isGiveRequirement);
            }
        }
    }

    /// <summary>
    /// Earn requirements add and give requirements subtract, both through the indexer, so each
    /// change is storage-checked and broadcast.
    /// </summary>
    public void ExecuteRequirement(BalancingRequirement requirement, bool isGiveRequirement = false)
    {
        if (!isGiveRequirement)
            this[requirement.reference] += requirement.amount;
        else
            this[requirement.reference] -= requirement.amount;
    }

    public void ClaimRewards(List<BalancingRequirement> rewards, Vector2 position)
    {
        if (rewards != null)
        {
            foreach (BalancingRequirement reward in rewards)
            {
                ClaimReward(reward, position);
            }
        }
    }

    public void ClaimRewards(BalancingRequirement[] rewards, Vector2 position)
    {
        if (rewards != null)
        {
            foreach (BalancingRequirement reward in rewards)
            {
                ClaimReward(reward, position);
            }
        }
    }

    /// <summary>
    /// XP, soft and hard rewards become an orb at the given position instead of changing the count
    /// here. Every other reward is added at once through ExecuteRequirement.
    /// </summary>
    public void ClaimReward(BalancingRequirement earn, Vector2 position)
    {
        if (earn == null)
        {
            Debug.LogWarning("Earn req is null");
            return;
        }
        if (earn.reference == null)
        {
            Debug.LogWarning("Earn req reference is null");
            return;
        }

        if (earn.reference == GlobalNames.Balancing.Reference.XP || earn.reference == GlobalNames.Balancing.Reference.Soft || earn.reference == GlobalNames.Balancing.Reference.Hard)
        {
            OrbFactory.CreateCollectionOrb(earn, position);
        }
        else
        {
            ExecuteRequirement(earn);
        }
    }

    /// <summary>
    /// Unlike the overload with failures, this one iterates without a null check, so requirements
    /// must not be null. It stops at the first shortfall.
    /// </summary>
    public bool CheckGiveRequirements(IEnumerable<BalancingRequirement> requirements)
    {
        foreach (BalancingRequirement req in requirements)
        {
            if (!CheckGiveRequirement(req.reference, req.amount))
                return false;
        }
        return true;
    }

    public bool CheckGiveRequirements(IEnumerable<BalancingRequirement> requirements, out List<BalancingRequirement> failedRequirements)
    {
        failedRequirements = new List<BalancingRequirement>();
        if (requirements != null)
        {
            foreach (BalancingRequirement req in requirements)
            {
                if (!CheckGiveRequirement(req.reference, req.amount))
                {
                    failedRequirements.Add(req);
                }
            }
        }
        if (failedRequirements.Count > 0)
            return false;
        else
            return true;

    }

    /// <summary>
    /// Only assets visible in the inventory count toward storage. Without a capacity entry, while
    /// filling, or for a change that frees space, every change passes. With capacity 100, stored 90
    /// and change 15, 100-90-15 is below 0, so the change is refused.
    /// </summary>
    private bool TryAddStorage(string key, int change)
    {
        BalancingAsset asset;
        if (GameMaster.Instance.Balancing.asset_ids.TryGetValue(key, out asset) && asset.visible_in_inventory)
        {
            // A negative change always passes, even while the count is over capacity.
            if (filling || change <= 0 || !ContainsKey(GlobalNames.Balancing.Reference.Capacity) || this[GlobalNames.Balancing.Reference.Capacity] - StorageCount - change >= 0)
            {
                StorageCount += change;
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Reads GameMaster.Instance.Inventory rather than this instance. Each visible asset with a
    /// positive count becomes its goods entry, or a bare Producable carrying only the asset_id when
    /// no good exists.
    /// </summary>
    public List<Producable> GetProducables()
    {
        List<Producable> producables = new List<Producable>();
        foreach (string key in GameMaster.Instance.Inventory.Keys)
        {
            BalancingAsset asset;
            if (GameMaster.Instance.Inventory[key] > 0 && GameMaster.Instance.Balancing.asset_ids.TryGetValue(key, out asset) && asset.visible_in_inventory)
            {
                Producable producable;
                if (!GameMaster.Instance.Balancing.goods.TryGetValue(key, out producable))
                {
                    producable = new Producable { asset_id = key };
                }
                producables.Add(producable);
            }
        }

        return producables;
    }

    public void ResyncWithServer()
    {

        // Asks the server for the inventory and reads the "inventory" subkey of the reply. On
        // success Fill rebuilds everything, resets StorageCount and re-broadcasts each kept item
        // through Add.
        ServerRequest<Dictionary<string, BalancingItem>> request = new ServerRequest<Dictionary<string, BalancingItem>>(GlobalNames.Server.Route.Gamestate.requestInventory);
        request.subkey = "inventory";
        request.positiveAction = (newInventoryItems) =>
        {
            Debug.LogWarning("Resync Inventory now");
            Fill(newInventoryItems);
        };
        request.Send();


    }

    public void ShowStorageFullDialog()
    {
        // Skipped when no GUIController exists, so a refusal then has no visible effect.
        if (Singleton<GUIController>.Instance != null)
        {
            Singleton<GUIController>.Instance.frames.confirmationDialoge.Show(GUIFrameWindowConfirmation.WindowType.Accept, GameMaster.Instance.LocaManager.GetLocalisedString("gui", "storage_full_header"), GameMaster.Instance.LocaManager.GetLocalisedString("gui", "storage_full_body"), null, null);
        }
    }

    public bool HasEnoughSpace(int amount)
    {
        // With capacity 100 and 90 stored, 10 fits and 11 does not. Without a Capacity entry,
        // capacity reads as 0, so unlike TryAddStorage this reports no room for any positive
        // amount. It uses the global inventory's StorageCount.
        int availableSpace = this[GlobalNames.Balancing.Reference.Capacity] - GameMaster.Instance.Inventory.StorageCount;
        return availableSpace >= amount;
    }
}
