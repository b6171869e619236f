/*
 * Lists guilds from the server in a scroll list and sends a join request when an entry's button is
 * pressed. On success, a confirmation dialog names the joined guild. Accepting the dialog opens
 * the guild window, whose Show reads the player's guild status again to decide what to display.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;

public class GUIFrameWindowJoinGuild : GUIFrameWindow
{
	public Button SearchButton;
	public InputField SearchInput;

	public ScrollListEntry DummyEntry;
	public Transform ContentPanel;

	private ServerScrollList<ScrollListEntry, GuildData> serverScroll;

	public ScrollRect Scroll;

	private List<GuildData> curData;

	public override void Awake()
	{
		base.Awake();

		DynamicScrollList<ScrollListEntry, GuildData> scroll = new DynamicScrollList<ScrollListEntry, GuildData>(Scroll, DummyEntry, ContentPanel);
		scroll.ItemModifiers += FillEntryData;

		serverScroll = new ServerScrollList<ScrollListEntry, GuildData>(scroll, 10);
		serverScroll.ContentUrl = "social/guilds/list";
		serverScroll.DataListSubkey = "guilds";
		// Nothing loads until Show calls ReloadGuilds, and Hide turns auto loading off again.
		serverScroll.EnableAutoLoading(false);
	}

	public override void Show()
	{
		base.Show();
		ReloadGuilds();
	}

	public override void Hide()
	{
		serverScroll.EnableAutoLoading(false);
		base.Hide();
	}

	public void ReloadGuilds()
	{
		serverScroll.ReloadData();
	}

	void FillEntryData(ScrollListEntry entry, GuildData data)
	{
		entry.SetData(data, delegate
		{
			// The lambda captures this entry's data, so each button joins the guild it was filled
			// with.
			JoinGuild(data);
		});
	}

	void JoinGuild(GuildData data)
	{
		WWWForm form = new WWWForm();
		form.AddField("guild_id", data.id);
		ServerRequest request = new ServerRequest("social/guilds/join");
		request.form = form;
		request.positiveAction += (() =>
	        {
		        // The success text is a localised format string that receives the guild's name as
		        // its first argument.
		        Singleton<GUIController>.Instance.frames.confirmationDialoge.Show(GUIFrameWindowConfirmation.WindowType.Accept, GameMaster.Instance.LocaManager.GetLocalisedString("gui", "neighbourhood_join_header"), 
			        string.Format(GameMaster.Instance.LocaManager.GetLocalisedString("gui", "neighbourhood_invitation_successful"), data.name), 
			        () =>
		                {
			                // The guild window shows itself only after its own account lookup, so
			                // what appears depends on the status the server reports.
			                Singleton<GUIController>.Instance.frames.guildWindow.Show();
		                }
			        );
	        });
		request.Send();
	}
}
