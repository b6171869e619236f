/*
 * Shows the guild leaderboard as a scroll list whose entries come from the server; FillEntryData
 * draws each one with its rank, name, points and a level-based icon.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GuildLeaderboardPanel : WindowTab
{
	private ServerScrollList<ScrollListEntry, RankedGuildData> serverScroll;

	public ScrollRect Scroll;

	public Transform ContentPanel;

	public ScrollListEntry DummyEntry;

	private void Awake()
	{
		var scroll = new DynamicScrollList<ScrollListEntry, RankedGuildData>(Scroll, DummyEntry, ContentPanel, 10);
		scroll.ItemModifiers += FillEntryData;
		// The server list reads the entries under guild_list from the guilds leaderboard address;
		// automatic loading is turned off, so the entries are fetched by the reload in Show.
		serverScroll = new ServerScrollList<ScrollListEntry, RankedGuildData>(scroll,10);
		serverScroll.DataListSubkey = "guild_list";
		serverScroll.ContentUrl = "social/leaderboards/guilds";
		serverScroll.EnableAutoLoading(false);
	}

	public override void Show()
	{
		base.Show();

        serverScroll.ReloadData();
    }

	private void FillEntryData(ScrollListEntry entry, RankedGuildData data)
	{
		entry.MainText.text = data.rank.ToString("N0");
		entry.SecondaryText.text = data.name.ToString();
		entry.TertiaryText.text = data.xp.ToString("N0");

        entry.MainIcon.sprite = GameMaster.Instance.AssetBundleManager.GetGuildIconForLevel(data.level);
		entry.SecondaryIcon.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_neighbourhood_xp");
	}
}
