/*
 * Keeps a list of clones of a dummy object under a parent transform and writes list data into them
 * through the ItemModifiers delegate. FillPool picks a starting slot from the fill type.
 * FillPoolFrom then writes into each slot, creating clones or, when clipToMax is set and maxItems
 * is reached, reusing the oldest item at circularPosition. Slots past ItemsAdded are hidden
 * afterwards. circularPosition and ItemsAdded carry state from one fill to the next, so Additive
 * and AdditiveFront calls depend on what earlier fills did.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemPool<T, R> where T : MonoBehaviour
{
    public bool deactivateDummy = true;
    public bool deactivateUnused = true;

    public List<T> Items { get; private set; }
    /// <summary>
    /// Data items placed since the last Refill. Additive uses it as the next slot, and FillPool
    /// hides slots from this index on.
    /// </summary>
    public int ItemsAdded { get; private set; }

    public ItemPool(T dummyObject, Transform parentTransform, 
        int startCapacity = 5)
    {
        this.Items = new List<T>(startCapacity);
        this.dummyObject = dummyObject;
        this.parent = parentTransform;

        ItemsAdded = 0;
    }

    public delegate void ItemModifier(T poolItem, R listItem);
    public ItemModifier ItemModifiers;

    /// <summary>
    /// Only applies when clipToMax is set: at this size, new data reuses existing items.
    /// </summary>
    public int maxItems = 12;
    public bool clipToMax;

    /// <summary>
    /// Slot of the oldest shown item; GetOldestAdded returns it and GetLatestAdded the slot just
    /// before it, wrapping.
    /// </summary>
    int circularPosition;

    T dummyObject;
    Transform parent;

    /// <summary>
    /// Clones until the pool holds amount items, counting existing ones, so PreFill(5) on 3 items
    /// adds 2. The dummy is left active.
    /// </summary>
    public void PreFill(int amount)
    {
        if (dummyObject != null && dummyObject.gameObject != null)
        {
            dummyObject.gameObject.SetActive(true);
        }
        else
        {
            Debug.LogError("Dummy item does not have a gameObject!");
            return;
        }

        for (int i = 0; i < amount; i++)
        {
            if (i >= Items.Count)
            {
                var item = MonoBehaviour.Instantiate(dummyObject);
                item.transform.SetParent(parent, false);
                Items.Add(item);
            }
        }
    }

    public T GetLatestAdded()
    {
        // With 12 items and circularPosition 3 this is slot 2; with circularPosition 0 it is slot
        // 11. An empty pool divides by zero here.
        return Items[(circularPosition+Items.Count-1) % Items.Count];
    }
    public T GetOldestAdded()
    {
        return Items[circularPosition];
    }

    /// <summary>
    /// Hides every item and the dummy without touching the counters.
    /// </summary>
    public void HideAll()
    {
        foreach (var item in Items)
        {
            //if item was destroyed it will be null
            if (item.gameObject != null)
            {
                item.gameObject.SetActive(false);
            }
        }


        if (dummyObject.gameObject != null)
        {
            dummyObject.gameObject.SetActive(false);
        }
    }

    public virtual void FillPool(List<R> itemData)
    {
        FillPool(itemData, ItemPoolFillType.Refill);
    }

    public virtual void FillPool(List<R> itemData, ItemPoolFillType fillType)
    {
        int itemEndIndex = 0;
        if (itemData != null)
        {
            itemEndIndex = itemData.Count;
        }
        FillPool(itemData, 0, itemEndIndex, fillType);
    }

    public virtual void FillPool(List<R> itemData, int itemRangeStart, int itemRangeEnd)
    {
        FillPool(itemData, itemRangeStart, itemRangeEnd, ItemPoolFillType.Refill);
    }

    /// <summary>
    /// The dummy is made active so that new clones start active. A null or empty list or an empty
    /// range only has an effect for Refill, which hides everything.
    /// </summary>
    public virtual void FillPool(List<R> itemData, int itemRangeStart, int itemRangeEnd, ItemPoolFillType fillType)
    {
        if (itemRangeStart < 0) itemRangeStart = 0;

        if (itemData != null && itemData.Count > 0 &&
            itemRangeStart < itemRangeEnd && itemRangeEnd > 0)
        {
            if (dummyObject.gameObject != null)
            {
                dummyObject.gameObject.SetActive(true);
            }

            int poolStartIndex;
            switch (fillType)
            {
                case ItemPoolFillType.Refill:
                    // Refill restarts both counters so writing begins at slot 0.
                    ItemsAdded = 0;
                    circularPosition = 0;
                    poolStartIndex = 0;
                    break;
                case ItemPoolFillType.AdditiveFront:
                    //NOTE: Doesn't clip correctly if circularPosition is not at the first element
                    poolStartIndex = circularPosition - 1;
                    // Below the clip limit new items are made in front instead of wrapping round.
                    if (poolStartIndex < 0 && clipToMax && Items.Count >= maxItems) poolStartIndex = Items.Count - 1;
                    break;
                case ItemPoolFillType.Additive:
                    // Additive continues after the items placed so far.
                    poolStartIndex = ItemsAdded;
                    break;
                default:
                    poolStartIndex = 0;
                    break;
            }

            FillPoolFrom(poolStartIndex, itemData, itemRangeStart, itemRangeEnd, fillType);


            // After Additive fills that reuse items, ItemsAdded can exceed Items.Count, and then
            // this loop hides nothing.
            var unusedIndex = ItemsAdded;

            //
            //Deactivate unused
            //
            if (deactivateUnused)
            {
                for (; unusedIndex < Items.Count; unusedIndex++)
                {
                    //if item was destroyed it will be null
                    if (Items[unusedIndex].gameObject != null)
                    {
                        Items[unusedIndex].gameObject.SetActive(false);
                    }
                }
            }

            //
            //deactivate dummy
            //

            if (deactivateDummy)
            {
                if (dummyObject.gameObject != null)
                {
                    dummyObject.gameObject.SetActive(false);
                }
            }
        }
        else if (fillType == ItemPoolFillType.Refill)
        {
            HideAll();
        }
    }


    /// <summary>
    /// Writes one pool item per data index in the range, walking slots upward for Additive and
    /// downward for AdditiveFront. Each item is moved to the last or first sibling, so the
    /// hierarchy order follows the data order.
    /// </summary>
    void FillPoolFrom(
        int fillStartIndex, List<R> itemData, 
        int itemRangeStart, int itemRangeEnd, 
        ItemPoolFillType fillType)
    {
        for (int dataIdx = itemRangeStart; dataIdx < itemData.Count && dataIdx < itemRangeEnd; dataIdx++)
        {
            T poolItem;
            int poolIndex;
            if (fillType == ItemPoolFillType.AdditiveFront)
            {
                poolIndex = fillStartIndex - (dataIdx - itemRangeStart);
            }
            else
            {
                poolIndex = fillStartIndex + (dataIdx - itemRangeStart);
            }

            //grow cache
            if (poolIndex >= Items.Count || poolIndex < 0)
            {
                // Example: 12 items, maxItems 12, ItemsAdded 12 and 4 Additive items. Slots 12..15
                // are out of range, so items 0..3 are reused in turn and circularPosition ends at
                // 4.
                if (clipToMax && Items.Count >= maxItems)
                {
                    //re-use oldest item
                    //fill old item and put it to the front 
                    if (fillType == ItemPoolFillType.AdditiveFront)
                    {
                        // Steps back one slot, wrapping from 0 to the last, so the reused item
                        // becomes the new oldest.
                        circularPosition--;
                        if (circularPosition < 0)
                        {
                            circularPosition = Items.Count - 1;
                        }

                        poolItem = Items[circularPosition];
                        poolItem.transform.SetAsFirstSibling();
                    }
                    else
                    {
                        poolItem = Items[circularPosition++];
                        if (circularPosition >= Items.Count)
                        {
                            circularPosition = 0;
                        }
                        poolItem.transform.SetAsLastSibling();
                    }
                }
                else
                {
                    poolItem = MonoBehaviour.Instantiate(dummyObject);
                    poolItem.transform.SetParent(parent, false);
                    if (fillType == ItemPoolFillType.AdditiveFront)
                    {
                        // Inserting at 0 keeps Items in top-to-bottom order, and circularPosition
                        // 0 then names the new first item.
                        Items.Insert(0, poolItem);
                        poolItem.transform.SetAsFirstSibling();
                        circularPosition = 0;
                    }
                    else
                    {
                        Items.Add(poolItem);
                    }
                }
            }
            else
            {
                poolItem = Items[poolIndex];

                //if item was destroyed it will be null
                if (poolItem.gameObject != null)
                {
                    poolItem.gameObject.SetActive(true);
                }
                if (fillType == ItemPoolFillType.AdditiveFront)
                {
                    poolItem.transform.SetAsFirstSibling();
                    // The item just put on top is now the oldest.
                    circularPosition = poolIndex;
                }
                else
                {
                    poolItem.transform.SetAsLastSibling();
                }
            }

            if (ItemModifiers != null)
            {
                if (fillType == ItemPoolFillType.AdditiveFront)
                {
                    // Data is taken in reverse: for range 4..8 the first slot gets data[7], then
                    // data[6], and so on, each moved to first sibling, so the top reads 4,5,6,7.
                    ItemModifiers(poolItem, itemData[itemRangeEnd - 1 - (dataIdx - itemRangeStart)]);
                }
                else
                {
                    ItemModifiers(poolItem, itemData[dataIdx]);
                }
            }


            // Counts reused items too.
            ItemsAdded++;
        }
    }

    public void DeactivateAllItems()
    {
        for (int i = 0; i < Items.Count; i++)
        {
            //if item was destroyed it will be null
            if (Items[i].gameObject != null)
            {
                Items[i].gameObject.SetActive(false);
            }
        }
    }
}

/// <summary>
/// Refill writes from slot 0, Additive appends after the placed items, and AdditiveFront puts items
/// in front of them.
/// </summary>
public enum ItemPoolFillType
{
    Refill,
    Additive,
    AdditiveFront
}
