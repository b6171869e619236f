/*
 * Lists accounts from the server in a paged scroll list that loads only on Show and never
 * automatically. It lets the player invite any account whose guild status is none. Each successful
 * invite fetches the whole list again from the start.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;

public class GUIFrameWindowInviteToGuild : GUIFrameWindow
{
	public ScrollListEntry DummyEntry;
	public Transform ContentPanel;
	public ScrollRect Scroll;

	private ServerScrollList<ScrollListEntry, GuildMemberData> serverScroll;

	public Toggle FriendsToggle;

	private List<GuildMemberData> userList;

	public override void Awake()
	{
		base.Awake();

		DynamicScrollList<ScrollListEntry, GuildMemberData> scroll = new DynamicScrollList<ScrollListEntry, GuildMemberData>(Scroll, DummyEntry, ContentPanel);
		scroll.ItemModifiers += FillEntryData;

		serverScroll = new ServerScrollList<ScrollListEntry, GuildMemberData>(scroll, 10);
		serverScroll.ContentUrl = "accounts/list";
		serverScroll.DataListSubkey = "users";
		// Auto loading is switched off here and again in Hide. The only load path is Show calling
		// ReloadPlayers.
		serverScroll.EnableAutoLoading(false);
	}

	public override void Show()
	{
		base.Show();
		ReloadPlayers();
	}

	public override void Hide()
	{
		serverScroll.EnableAutoLoading(false);
		base.Hide();
	}

	public void ReloadPlayers()
	{
		serverScroll.ReloadData();
	}

	void FillEntryData(ScrollListEntry entry, GuildMemberData data)
	{
		// The entry's button disables itself as soon as the invite is sent, before the server
		// answers, so one entry cannot send repeated invites.
		entry.SetData(data, delegate
		{
			InvitePlayerToGuild(data.id);
			entry.InteractButton.interactable = false;
		});

		// Runs every time the entry is filled, so it overrides the disabled state left by an
		// earlier click.
		entry.InteractButton.interactable = (data.guild_status == "none");
	}

	void InvitePlayerToGuild(int id)
	{
		WWWForm inviteForm = new WWWForm();
		inviteForm.AddField("user_id", id);

		ServerRequest request = new ServerRequest("social/guilds/invite");
		request.form = inviteForm;
		request.positiveAction = ReloadPlayers;
		request.Send();
	}
}
