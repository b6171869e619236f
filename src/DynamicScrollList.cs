/*
 * Turns an ItemPool into a scroll list that loads in steps, driven by a ScrollRect. Each scroll
 * movement reads the normalized position. Near the end at 1 it asks the LoadPrevContent delegate
 * for data, and near the end at 0 it asks LoadNewContent. The LoadContentEvent that comes back
 * goes to ForceLoadContent. That method fills the pool and moves the content so the items already
 * shown stay where they were. FillPool keeps LatestAddIndex and OldestAddIndex as the data indexes
 * of the shown window, which ServerScrollList uses to choose the next slice.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.EventSystems;

/*
 * General Info:
 * Infinite scroll list that can be filled with MonoBehaviour objects (by cloning a dummy object for every list item) and list item data ("Model")
 * 
 * Usage:
 * 1. Setup the ItemModifiers delegate of type ItemModifier (MonoBehaviour ItemView, R ItemData) (R is the listItem data type of your list)
 * 
 * 
 * Notes:
 * - FillPool: 
 *  * Clipping assumes that items are pooled in correct order (first to last). If additiveFront is used and the ItemPool is currently filled with circularPosition not in front, the circularPosition will not be retained.
 *  * usually deactivates unused items (use deactivateUnused to disable that feature)     
 *  * deactivates dummy (use deactivateDummy to disable that feature)
 */
public class DynamicScrollList<T, R> : ItemPool<T, R> where T : MonoBehaviour
{
    /// <summary>
    /// Returned by the load delegates to name a slice of a data list. The constructors without a
    /// fill type leave WasFillTypeSet false, so ForceLoadContent uses the list's fillType field
    /// instead.
    /// </summary>
    public class LoadContentEvent
    {
        public LoadContentEvent(List<R> itemData)
            : this(itemData, 0, itemData.Count)
        {

        }
        public LoadContentEvent(List<R> itemData, ItemPoolFillType fillType) : this(itemData, 0, itemData.Count, fillType)
        {

        }
        /// <summary>
        /// ItemRangeEnd is exclusive, as in FillPool; the shorter constructors pass itemData.Count
        /// so the whole list is used.
        /// </summary>
        public LoadContentEvent(List<R> itemData, int itemRangeStart, int itemRangeEnd)
        {
            ItemData = itemData;
            ItemRangeStart = itemRangeStart;
            ItemRangeEnd = itemRangeEnd;
            WasFillTypeSet = false;
        }
        public LoadContentEvent(List<R> itemData, int itemRangeStart, int itemRangeEnd, ItemPoolFillType fillType)
        {
            ItemData = itemData;
            ItemRangeStart = itemRangeStart;
            ItemRangeEnd = itemRangeEnd;
            FillType = fillType;
            WasFillTypeSet = true;
        }
        public bool WasFillTypeSet { get; private set; }
        public ItemPoolFillType FillType { get; private set; }
        public List<R> ItemData { get; private set; }
        public int ItemRangeStart { get; private set; }
        public int ItemRangeEnd { get; private set; }
    }
    /// <summary>
    /// Default fill type for events that carry none; its zero value is Refill.
    /// </summary>
    public ItemPoolFillType fillType;

    public ScrollRect Scroll { get; private set; }
    public ScrollListScrollType ScrollType { get; private set; }


	/// <summary>
	/// Fraction of the normalized range at each end that starts a load: with 0.25, a value of 0.75
	/// or more asks for previous content and 0.25 or less for new content.
	/// </summary>
	public float LoadContentThreshold { get; set; }

	public bool AutoLoadPrevContent { get; set; }
    public bool AutoLoadNewContent { get; set; }

	private bool autoLoadNewContent = true;
    
    /// <summary>
    /// Kept by FillPool. LatestAddIndex starts at -1, so a first Additive of n items leaves it at
    /// n-1.
    /// </summary>
    public int LatestAddIndex { get; private set; }
    public int OldestAddIndex { get; private set; }

    public DynamicScrollList(ScrollRect scroll, T DummyItem, Transform contentPanel, int startCapacity = 5)
        : this(scroll, DummyItem, contentPanel, ScrollListScrollType.Vertical, startCapacity)
    {
        
    }

    public DynamicScrollList(ScrollRect scroll,T DummyItem, Transform contentPanel, ScrollListScrollType scrollType, int startCapacity = 5)
        : base(DummyItem, contentPanel, startCapacity)
    {
        Scroll = scroll;
        ScrollType = scrollType;
        // Every scroll movement re-runs the load check.
        scroll.onValueChanged.AddListener(CheckScrollPos);
        // With clipping on, scrolling reuses pool items once maxItems is reached instead of
        // growing the pool.
        clipToMax = true;

        LatestAddIndex = -1;
        OldestAddIndex = 0;

        LoadContentThreshold = 0.25f;
        AutoLoadNewContent = true;
        AutoLoadPrevContent = true;
    }

    public event UnityAction OnLoadNewContent;
    public event UnityAction OnLoadPrevContent;

    public delegate LoadContentEvent LoadNewContentMethod();
    public LoadNewContentMethod LoadNewContent;
    public LoadNewContentMethod LoadPrevContent;

    /// <summary>
    /// Moves the index window before the base fill places items, matching how the base clips.
    /// Additive past maxItems pushes OldestAddIndex forward by the overflow, and AdditiveFront
    /// pulls LatestAddIndex back. Example: 12 shown, maxItems 12, 4 added with Additive raises both
    /// indexes by 4.
    /// </summary>
    public override void FillPool(List<R> itemData, int itemRangeStart, int itemRangeEnd, ItemPoolFillType fillType)
    {
        if (itemRangeStart < 0) itemRangeStart = 0;

        if (itemData != null && itemData.Count > 0 && itemRangeEnd > itemRangeStart && itemRangeEnd > 0)
        {
            // The end is clamped to the list length, so with 10 items and range 8..12 this counts
            // 2.
            var addedCount = Mathf.Min(itemRangeEnd, itemData.Count) - itemRangeStart;
            switch (fillType)
            {
                case ItemPoolFillType.Additive:
                    LatestAddIndex += addedCount;
                    if (clipToMax)
                    {
                        var startOffset = Mathf.Max(0, Items.Count + addedCount - maxItems);
                        OldestAddIndex += startOffset;
                    }
                    break;
                case ItemPoolFillType.AdditiveFront:
                    OldestAddIndex -= addedCount;
                    if (clipToMax)
                    {
                        var endOffset = Mathf.Max(0, Items.Count + addedCount - maxItems);
                        LatestAddIndex -= endOffset;
                    }
                    break;
                case ItemPoolFillType.Refill:
                    OldestAddIndex = 0;
                    LatestAddIndex = addedCount - 1;
                    break;
            }
        }

        base.FillPool(itemData, itemRangeStart, itemRangeEnd, fillType);
    }

    public override void FillPool(List<R> itemData, ItemPoolFillType fillType)
    {
        FillPool(itemData, 0, itemData.Count, fillType);
    }

    /// <summary>
    /// Runs the load check without a scroll event, for example after new data has arrived.
    /// </summary>
    public void CheckScrollPos()
    {
        CheckScrollPos(Vector2.zero);
    }

    /// <summary>
    /// The Vector2 from onValueChanged is ignored and the position is read from the ScrollRect.
    /// Previous content is checked first: when that branch matches, new content is not checked even
    /// if LoadPrevContent is null.
    /// </summary>
    private void CheckScrollPos(Vector2 scrollPos)
    {
        if (!AutoLoadNewContent && !AutoLoadPrevContent)
            return;
        
        float scrollValue;
        if (ScrollType == ScrollListScrollType.Vertical)
        {
            scrollValue = Scroll.verticalNormalizedPosition;
        }
        else
        {
            scrollValue = Scroll.horizontalNormalizedPosition;
        }

		if (AutoLoadPrevContent && scrollValue >= 1f - LoadContentThreshold)
        {
            if (LoadPrevContent != null)
            {
                ForceLoadContent(LoadPrevContent());
            }
		}
		else if (AutoLoadNewContent && scrollValue <= LoadContentThreshold && LoadNewContent != null)
        {
			ForceLoadContent(LoadNewContent());
		}
    }

    /// <summary>
    /// For the two additive types, measures an anchor item's offset from the scroll rect, fills,
    /// forces a layout pass so positions are current, measures again and moves the content by the
    /// difference. Example: an anchor at y -100 before and -300 after moves the content by +200.
    /// The pool must hold at least one item, because the anchor is read from it.
    /// </summary>
    public void ForceLoadContent(LoadContentEvent ev)
    {
        if(ev == null || ev.ItemData == null || ev.ItemData.Count <= 0)
            return;

        Vector2 oldScrollPos;
        Vector2 newScrollPos;
        oldScrollPos = newScrollPos = Vector2.zero;

        var curFillType = fillType;
        if (ev.WasFillTypeSet)
        {
            curFillType = ev.FillType;
        }


        var viaScroll = true;
        
        if (curFillType == ItemPoolFillType.AdditiveFront)
        {
            // Fills only when a LoadPrevContent delegate is set. The oldest item is the anchor
            // because the new items go in front of it.
            if (OnLoadPrevContent != null) OnLoadPrevContent();

            if (LoadPrevContent != null)
            {
                var oldestAdded = GetOldestAdded();
                oldScrollPos = oldestAdded.transform.position - Scroll.transform.position;
                FillPool(ev.ItemData, ev.ItemRangeStart, ev.ItemRangeEnd, curFillType);
                Canvas.ForceUpdateCanvases();
                newScrollPos = oldestAdded.transform.position - Scroll.transform.position;
            }
        }
        else if (curFillType == ItemPoolFillType.Additive)
        {
            if (OnLoadNewContent != null) OnLoadNewContent();

            // The latest item is the anchor, because items are appended after it.
            var latestAdded = GetLatestAdded();
            oldScrollPos = latestAdded.transform.position - Scroll.transform.position;
            FillPool(ev.ItemData, ev.ItemRangeStart, ev.ItemRangeEnd, curFillType);
            Canvas.ForceUpdateCanvases();
            newScrollPos = latestAdded.transform.position - Scroll.transform.position;
        }
        else
        {
            // Refill replaces the content, so no position is kept.
            viaScroll = false;

            FillPool(ev.ItemData, ev.ItemRangeStart, ev.ItemRangeEnd, curFillType);
        }

        if (viaScroll)
        {
            if (ScrollType == ScrollListScrollType.Horizontal)
            {
                Vector2 p = Scroll.content.transform.position;
                p.x += oldScrollPos.x - newScrollPos.x;
                Scroll.content.transform.position = p;
            }
            else if (ScrollType == ScrollListScrollType.Vertical)
            {
                Vector2 p = Scroll.content.transform.position;
                p.y += oldScrollPos.y - newScrollPos.y;
                Scroll.content.transform.position = p;
            }

            // A left-button begin-drag and end-drag at the mouse position is sent to the
            // ScrollRect, so its drag handlers run once against the moved content.
            var dragEvent = new PointerEventData(EventSystem.current);
            dragEvent.button = PointerEventData.InputButton.Left;
            dragEvent.position = Input.mousePosition;
            ExecuteEvents.Execute(Scroll.gameObject, dragEvent, ExecuteEvents.beginDragHandler);
            ExecuteEvents.Execute(Scroll.gameObject, dragEvent, ExecuteEvents.endDragHandler);
        }



        
    }

    void ReEnable()
    {
        Scroll.enabled = true;
    }

 
}
