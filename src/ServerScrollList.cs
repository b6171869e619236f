/*
 * Feeds a DynamicScrollList from paged server data by supplying its load delegates. curData holds
 * the page fetched most recently, and curDataRangeStart and curDataRangeEnd give the inclusive
 * global indexes that page covers. The load delegates serve slices from that page while the list's
 * indexes stay inside it. Otherwise they send a ServerRequest for the next or previous page and
 * switch auto-loading off until the handler receives the reply, stores the page and re-runs the
 * scroll check.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ServerScrollList<T, R> where T : MonoBehaviour
{
    public DynamicScrollList<T, R> ScrollList { get; set; }

    private int curPage = 0;
    public int CurrentPage
    {
        get { return curPage; }
    }
    public int FillAmount { get; set; }

    /// <summary>
    /// Both ends start at -1 before any data has loaded.
    /// </summary>
    private List<R> curData;
    private int curDataRangeStart = -1;
    private int curDataRangeEnd = -1;

    public string ContentUrl { get; set; }
    public string DataListSubkey { get; set; }
    public bool Paginate { get; set; }


    public ServerScrollList(DynamicScrollList<T, R> scrollList, int maxItems)
    {
        this.ScrollList = scrollList;

        // Creates maxItems clones up front and hides them, so later fills only reuse them.
        scrollList.PreFill(maxItems);
        scrollList.HideAll();
        scrollList.maxItems = maxItems;
        scrollList.clipToMax = true;

        scrollList.LoadNewContent += LoadNextEntries;
        scrollList.LoadPrevContent += LoadPrevEntries;

        // Each load step shows a third of the pool, for example 4 of 12.
        FillAmount = maxItems / 3;
        Paginate = true;
    }

    public void EnableAutoLoading(bool enable)
    {
        ScrollList.AutoLoadNewContent = enable;
        ScrollList.AutoLoadPrevContent = enable;
    }

    /// <summary>
    /// Page 0, or the URL without a page when not paginating; HandleReloadServerData refills the
    /// list with the reply.
    /// </summary>
    public void ReloadData()
    {
        curPage = 0;
        var req = new ServerRequest<List<R>>(ContentUrl 
            + (Paginate ? "?page=" + curPage : string.Empty));
        req.subkey = DataListSubkey;
        req.positiveAction = HandleReloadServerData;
        req.Send();
    }

    /// <summary>
    /// While LatestAddIndex is inside the cached page, returns the next FillAmount items. Otherwise
    /// it requests the following page, turns new-content loading off until the reply, and returns
    /// null.
    /// </summary>
    DynamicScrollList<T, R>.LoadContentEvent LoadNextEntries()
    {
        if (curData != null && ScrollList.LatestAddIndex < curDataRangeEnd)
        {
            // Global index to page index: with range 0..29, LatestAddIndex 11 and FillAmount 4,
            // the slice is 12..16.
            var curFillStart = ScrollList.LatestAddIndex + 1 - curDataRangeStart;
            return new DynamicScrollList<T, R>.LoadContentEvent(curData, curFillStart, curFillStart + FillAmount,
                ItemPoolFillType.Additive);
        }
        //load new data when we load the last entry of the cached data or no data exists and enabled automatic loading
        else if (curData == null || 
            ScrollList.LatestAddIndex + FillAmount >= curDataRangeEnd)
        {
            if (ContentUrl == null || DataListSubkey == null)
            {
                Debug.LogError("Can not load next entries without ContentUrl/DataListSubkey.");
                return null;
            }
            var req = new ServerRequest<List<R>>(ContentUrl 
                + (Paginate ? "?page=" + (curPage+1) : string.Empty));
            req.subkey = DataListSubkey;
            req.positiveAction = HandleNextServerData;
            req.Send();

            ScrollList.AutoLoadNewContent = false;
        }

        return null;
    }

    /// <summary>
    /// The previous page is only requested when paginating and past page 0, but previous loading is
    /// turned off either way.
    /// </summary>
    DynamicScrollList<T, R>.LoadContentEvent LoadPrevEntries()
    {
        if (curData != null && ScrollList.OldestAddIndex > curDataRangeStart)
        {
            // With range 30..59, OldestAddIndex 32 and FillAmount 4, 32-30-4 gives -2. FillPool
            // clamps the slice -2..2 to 0..2, and two items go in front.
            var curFillStart = ScrollList.OldestAddIndex - curDataRangeStart - FillAmount;
            return new DynamicScrollList<T, R>.LoadContentEvent(curData, curFillStart, curFillStart + FillAmount,
                ItemPoolFillType.AdditiveFront);
        }
        //load new data when we load the first entry of the cached data or no data exists and enabled automatic loading
        else if (curData == null || 
            ScrollList.OldestAddIndex - FillAmount <= curDataRangeStart)
        {
            if (ContentUrl == null || DataListSubkey == null)
            {
                Debug.LogError("Can not load previous entries without ContentUrl/DataListSubkey.");
                return null;
            }
            if (Paginate && curPage > 0)
            {
                var req = new ServerRequest<List<R>>(ContentUrl 
                    + (Paginate ? "?page=" + (curPage-1) : string.Empty));
                req.subkey = DataListSubkey;
                req.positiveAction = HandlePrevServerData;
                req.Send();
            }

            ScrollList.AutoLoadPrevContent = false;
        }

        return null;
    }

    void HandleReloadServerData(List<R> dataList)
    {
		// The three-argument overload is a Refill of the first maxItems entries.
		ScrollList.FillPool(dataList, 0, ScrollList.maxItems);
		curData = dataList;
		curDataRangeStart = 0;
		curDataRangeEnd = dataList.Count - 1;

		if (ScrollList.ScrollType == ScrollListScrollType.Vertical)
		{
			ScrollList.Scroll.verticalNormalizedPosition = 1f;
		}
		else if (ScrollList.ScrollType == ScrollListScrollType.Horizontal)
		{
			ScrollList.Scroll.horizontalNormalizedPosition = 1f;
		}	

		ScrollList.AutoLoadNewContent = true;
		
    }

    /// <summary>
    /// A null or empty reply leaves previous loading off. Otherwise the page goes right before the
    /// old range, and the re-run check loads from it.
    /// </summary>
    void HandlePrevServerData(List<R> dataList)
    {
        ScrollList.AutoLoadPrevContent = dataList != null &&  dataList.Count > 0;
        if (dataList != null && dataList.Count > 0)
        {
            curPage--;
            // Old range 30..59 and a reply of 30 items give 0..29.
            curDataRangeEnd = curDataRangeStart-1;

            //fill as content becomes appended
            curDataRangeStart -= dataList.Count;
            curData = dataList;

            ScrollList.AutoLoadNewContent = true;

            ScrollList.CheckScrollPos();
        }
    }

    void HandleNextServerData(List<R> dataList)
    {
        ScrollList.AutoLoadNewContent = dataList != null && dataList.Count > 0;
        if (dataList != null && dataList.Count > 0)
        {
            curPage++;
            // Old range 0..29 and 30 new items give 30..59.
            curDataRangeStart = curDataRangeEnd+1;

            //fill at the end as new items become appended
            curDataRangeEnd += dataList.Count;
            curData = dataList;

            ScrollList.AutoLoadPrevContent = true;

            ScrollList.CheckScrollPos();
        }
    }
}
