/*
 * Guild window that decides what to show from the player's guild status, which it loads from the
 * server when Show is called. Only an active status leads to ShowWithGuildData, which stores the
 * guild, finds the player's own member entry and fills the home panel before the tabs and member
 * drawer appear. The other statuses open a dialog or the create/join menu instead. The tab toggles
 * drive their panels through listeners registered in Awake. ReloadGuildData refreshes the stored
 * data and the home panel without changing what is visible.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;

public class GUIFrameWindowGuild : GUIFrameWindow
{
	public ToggleGroup tabsGroup;
	public Toggle homeTab;
	public Toggle tradeTab;
	public Toggle leaderboardTab;
	public Toggle questTab;

	public GUIFrameDrawerGuildMembers guildMembersDrawer;

	public GuildQuestPanel questPanel;
	private GuildHomePanel homePanel;
	private GuildTradePanel tradePanel;
	private GuildLeaderboardPanel leaderboardPanel;
	private GUIFrameWindowSelectGoods requestPanel;

	public GuildData GuildData { get; private set; }
	public GuildMemberData OwnMemberData { get; private set; }


	public override void Awake()
	{
		// Passing true lets the lookup also find panels whose objects are currently inactive.
		homePanel = GetComponentInChildren<GuildHomePanel>(true);
		leaderboardPanel = GetComponentInChildren<GuildLeaderboardPanel>(true);
		questPanel = GetComponentInChildren<GuildQuestPanel>(true);

		homeTab.onValueChanged.AddListener((bool isOn) =>
		{
			if(isOn)
			{
				homePanel.Show();
				// The home tab broadcasts buttonPressed only when it is switched on and the window
				// is shown. The other tabs broadcast on both on and off.
				if (IsShown)
					Messenger.Broadcast("buttonPressed");
			}
			else
			{
				homePanel.Hide();
			}

			homeTab.animator.SetBool("TOGGLED",isOn);
		});

		leaderboardTab.onValueChanged.AddListener((bool isOn) =>
		{
			if(isOn)
				leaderboardPanel.Show();
			else
				leaderboardPanel.Hide();

			if (IsShown)
				Messenger.Broadcast("buttonPressed");

			leaderboardTab.animator.SetBool("TOGGLED", isOn);
		});

		questTab.onValueChanged.AddListener((bool isOn) =>
		{
			if(isOn)
				questPanel.Show();
			else
				questPanel.Hide();

			if (IsShown)
				Messenger.Broadcast("buttonPressed");

			questTab.animator.SetBool("TOGGLED", isOn);
		});

		base.Awake();
	}
		
	/// <summary>
	/// Does not call base.Show. The window becomes visible only through ShowWithGuildData, after
	/// the account lookup reports an active status.
	/// </summary>
	public override void Show()
	{
		ServerRequest<GuildMemberData> request = new ServerRequest<GuildMemberData>("accounts/info/" + GameMaster.Instance.UserConfig.ServerData.account_id);
		request.subkey = "user";
		request.positiveAction = (GuildMemberData playerData) =>
		{
			HandlePlayerGuildStatus(playerData);
		};

		request.Send();
	}

	void HandlePlayerGuildStatus(GuildMemberData playerData)
	{
		// If loading the guild fails for a status that implies a guild, the player falls back to
		// the create/join menu. An unknown status is logged and nothing is shown.
		switch (playerData.guild_status)
		{
			case "active":
				GuildInteractions.LoadGuildData((GuildData data) =>
					{
						ShowWithGuildData(data);
					}, (ServerResponse a) =>
					{
						Debug.LogError("Guild request was not successful even though guild status is active.");
						Singleton<GUIController>.Instance.frames.createJoinGuild.Show();
					}
				);
				break;
			case "invited":
				GuildInteractions.LoadGuildData(GuildInteractions.ShowInvitationDialog, (ServerResponse a) =>
					{
						Debug.LogError("Guild request was not successful even though guild status is invited.");
						Singleton<GUIController>.Instance.frames.createJoinGuild.Show();
					}
				);
				break;
			case "pending":
				GuildInteractions.LoadGuildData(GuildInteractions.ShowPendingDialog, (ServerResponse a) =>
					{
						Debug.LogError("Guild request was not successful even though guild status is pending.");
						Singleton<GUIController>.Instance.frames.createJoinGuild.Show();
					}
				);
				break;
			case "none":
				Singleton<GUIController>.Instance.frames.createJoinGuild.Show();
				break;
			default:
				Debug.LogError("Unknown guild state: " + playerData.guild_status);
				break;
		}
	}

	public void ReloadGuildData()
	{
		GuildInteractions.LoadGuildData((GuildData data) => 
		{
			GuildData = data;
			UpdateOwnMember();
			homePanel.DisplayGuildData(GuildData);
		});
	}

	/// <summary>
	/// Leaves OwnMemberData unchanged when no member id matches the account id, so it can still
	/// hold an entry from an earlier guild.
	/// </summary>
	void UpdateOwnMember()
	{
		foreach (GuildMemberData data in GuildData.member_list)
		{
			if (data.id == GameMaster.Instance.UserConfig.ServerData.account_id)
			{
				OwnMemberData = data;
				break;
			}
		}
	}

	public void ShowWithGuildData(GuildData data)
	{
		GuildData = data;

		UpdateOwnMember();

		homePanel.DisplayGuildData(GuildData);

		StartCoroutine(ShowWithGuildDataCo());
	}

	IEnumerator ShowWithGuildDataCo()
	{
		tabsGroup.gameObject.SetActive(true);

		// Setting isOn to true fires the home listener, which shows the panel. If the tab is
		// already on, no change event fires, so the panel is shown directly.
		if (!homeTab.isOn)
			homeTab.isOn = true;
		else
			homePanel.Show();
		
		guildMembersDrawer.Show();

		base.Show();

		yield return new WaitForEndOfFrame();
		
		// After the frame ends, the home listener runs again with true. It shows the panel, sets
		// the toggle animator, and broadcasts buttonPressed if IsShown is true by then.
		homeTab.onValueChanged.Invoke(true);
	}

	public override void Hide()
	{
		guildMembersDrawer.Hide();

		// Resets the selection to the home tab, so the next showing starts there.
		homeTab.isOn = true;

		base.Hide();
	}
}
