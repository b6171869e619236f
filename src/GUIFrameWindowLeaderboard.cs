/*
 * Shows a server-paged leaderboard ranked by coins, XP or achievements, optionally limited to
 * friends. Awake builds a DynamicScrollList of 10 recycled rows, wraps it in a ServerScrollList
 * that fetches pages of LeaderboardData, and wires the three sort toggles to SetSorting.
 * SetSorting is the single place that picks the route, appends the friends suffix and reloads, so
 * toggles, the friends switch and Show all go through it. The rank type it stores in curItemType
 * is later stamped into every row by FillEntryData to choose the row icon.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using UnityEngine.Events;

public class GUIFrameWindowLeaderboard : GUIFrameWindow
{
	public ScrollListEntry DummyEntry;
	public Transform ContentPanel;
	private ServerScrollList<ScrollListEntry, LeaderboardData> serverScroll;

	public ScrollRect Scroll;
	public Toggle SortCoinsButton;
	public Toggle SortXPButton;
	public Toggle SortAchievementButton;
	public Toggle FriendsToggle;
	public Text updateNotice;

	string curItemType;
	string currentPlainSortingRoute = string.Empty;


	/// <summary>
	/// The list and the server pager both use 10, so one fetched page fills the visible rows.
	/// FillEntryData runs for each row the list fills.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		DynamicScrollList<ScrollListEntry, LeaderboardData> list = new DynamicScrollList<ScrollListEntry, LeaderboardData>(Scroll, DummyEntry, ContentPanel, 10);
		list.ItemModifiers += FillEntryData;
		serverScroll = new ServerScrollList<ScrollListEntry, LeaderboardData>(list, 10);
		serverScroll.DataListSubkey = "user_list";

		FriendsToggle.onValueChanged.AddListener(FriendToggleChangedHandler);

		// Only the toggle that turns on reloads data; the broadcast is skipped while the window is
		// not shown.
		SortCoinsButton.onValueChanged.AddListener(delegate (bool isOn) {
			SortCoinsButton.animator.SetBool("TOGGLED", isOn);
			if (isOn)
			{
				SetSorting("social/leaderboards/soft_currency");
				if (IsShown)
					Messenger.Broadcast("buttonPressed");
			}
		});
		SortXPButton.onValueChanged.AddListener(delegate (bool isOn) {
			SortXPButton.animator.SetBool("TOGGLED", isOn);
			if (isOn)
			{
				SetSorting("social/leaderboards/xp");
				if (IsShown)
					Messenger.Broadcast("buttonPressed");
			}
		});
		SortAchievementButton.onValueChanged.AddListener(delegate (bool isOn) {
			SortAchievementButton.animator.SetBool("TOGGLED", isOn);
			if (isOn)
			{
				SetSorting("social/leaderboards/achievement");
				if (IsShown)
					Messenger.Broadcast("buttonPressed");
			}
		});
	}

	public override void Show()
	{
		base.Show();

		// The notice shows the timer value divided by 60, so a value of 120 is formatted as 2.
		float minutes = GameMaster.Instance.Balancing.global["leaderboard_recalculate_timer"].min;
		updateNotice.text = string.Format(GameMaster.Instance.LocaManager.GetLocalisedString("#gui.leaderboard_update_notice"), minutes / 60f);

		// Toggle.onValueChanged fires only on a change, so forcing off then on runs the coins
		// listener and reloads even when coins was already selected.
		SortCoinsButton.isOn = false;
		SortCoinsButton.isOn = true;

	}

	public override void Hide()
	{
		serverScroll.EnableAutoLoading(false);
		base.Hide();
	}

	/// <summary>
	/// Reapplies the stored plain route so the "/friends" suffix is added or dropped to match the
	/// toggle, whichever way it changed.
	/// </summary>
	void FriendToggleChangedHandler(bool friends)
	{
		SetSorting(currentPlainSortingRoute);
	}

	/// <summary>
	/// Auto-loading is stopped before ContentUrl is swapped, then ReloadData fetches from the new
	/// route. Unknown routes, including the empty one used before any sort is chosen, fall back to
	/// the "soft" type.
	/// </summary>
	public void SetSorting(string sortingRoute)
	{
		serverScroll.EnableAutoLoading(false);
		switch (sortingRoute)
		{
			case "social/leaderboards/soft_currency": curItemType = "soft"; break;
			case "social/leaderboards/achievement": curItemType = "achievement_count"; break;
			case "social/leaderboards/xp": curItemType = "xp"; break;
			default: curItemType = "soft"; break;
		}

		// The route is stored without the suffix so the friends toggle can rebuild it later.
		currentPlainSortingRoute = sortingRoute;
		if (FriendsToggle.isOn)
			sortingRoute += "/friends";


		serverScroll.ContentUrl = sortingRoute;
		serverScroll.ReloadData();
	}

	/// <summary>
	/// Overwrites rankType on each row's data with the current sort, so ScrollListEntry loads the
	/// icon "spr_" + rankType, for example "spr_xp".
	/// </summary>
	void FillEntryData(ScrollListEntry entry, LeaderboardData data)
	{
		data.rankType = curItemType;
		entry.SetData(data, delegate ()
		{
			GameMaster.Instance.GameStateManager.VisitPlayer(data.PlayerId);
		});
	}
}

/// <summary>
/// Newtonsoft maps "id" and "username" explicitly; amount and rank bind by their own names.
/// rankType is set on the client by FillEntryData.
/// </summary>
public class LeaderboardData
{
	[JsonProperty("id")]
	public int PlayerId;
	[JsonProperty("username")]
	public string PlayerName;
	public int amount;
	public int rank;
	public string rankType;
}
