/*
 * Drives the guild, friends, visiting and leaderboard screens through their own buttons, then
 * checks both what is shown and the test server's account and guild objects. The helpers share one
 * route: account or guild state is first set straight on the server objects (InHilltop, Capacity,
 * Xp), then the guild button is pressed and Play.Until polls until the expected frame or row is
 * up, since windows fill in after the server answers. Click refuses hidden or disabled buttons, so
 * a test fails at the button instead of running a handler the player could not reach. Row, Find
 * and Member pick list entries by their shown text.
 */
using System.Linq;
using Lean;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;

/// <summary>Guild and social jobs (Q7-Q12) with the seeded accounts Anna and Ben (guild Hilltop, Anna its admin).</summary>
public class SocialTests
{
    /// <summary>
    /// Reads the frame registry of the GUIController singleton on every use.
    /// </summary>
    static Frames Frames { get { return Singleton<GUIController>.Instance.frames; } }

    /// <summary>
    /// Looks an account up by username on the server; First throws if no account has that name,
    /// which fails the test.
    /// </summary>
    static GameServer.Account Player(string name)
    {
        return Play.Server.Accounts.Values.First(a => a.Username == name);
    }

    /// <summary>
    /// Found by name each time it is read, so changes a test makes to it, such as Capacity or Xp,
    /// land on the server's guild object itself.
    /// </summary>
    static GameServer.Guild Hilltop { get { return Play.Server.Guilds.Values.First(g => g.Name == "Hilltop"); } }

    /// <summary>A tap on a shown, interactable button.</summary>
    static void Click(Button button)
    {
        // The message names the button, so a hidden or disabled one fails here instead of having
        // its handler run anyway.
        Assert.True(button.gameObject.activeInHierarchy && button.interactable, button.name + " can't be pressed");
        button.onClick.Invoke();
    }

    /// <summary>The player's account in Hilltop before the guild window opens.</summary>
    static void InHilltop(string status, bool admin = false)
    {
        // Changes the server's account object directly, so it has to run before the guild button
        // is pressed for the window to see the new status and admin flag.
        GameServer.Account me = Play.Account();
        me.GuildId = Hilltop.Id;
        me.GuildStatus = status;
        me.IsAdmin = admin;
    }

    static void OpenGuild()
    {
        Play.PressGuildButton();
        // Waits for the guild window itself, so this only suits an account whose status is active;
        // other statuses lead to other frames.
        Play.Until(() => Frames.guildWindow.IsShown);
    }

    /// <summary>The list of guilds, as a player without a guild opens it.</summary>
    static void OpenGuildList()
    {
        Play.PressGuildButton();
        Play.Until(() => Frames.createJoinGuild.IsShown);
        // A player without a guild first gets the create-or-join frame; its join button leads to
        // the list, whose rows come later and are awaited with Row.
        Click(Frames.createJoinGuild.joinGuildButton);
    }

    /// <summary>
    /// includeInactive is true, so the home panel is found even while its object is inactive.
    /// </summary>
    static GuildHomePanel Home { get { return Frames.guildWindow.GetComponentInChildren<GuildHomePanel>(true); } }

    static ScrollListEntry Find(Component list, string text)
    {
        // Matches either the main or the secondary text, so one helper finds guild rows by name
        // and leaderboard rows by rank; only active entries count, and null means no match yet.
        return list.GetComponentsInChildren<ScrollListEntry>().FirstOrDefault(e => e.MainText.text == text || e.SecondaryText.text == text);
    }

    /// <summary>The shown row of a list with that name (or rank), once it has come.</summary>
    static ScrollListEntry Row(Component list, string text)
    {
        // Until only waits, so the row is looked up again to be returned.
        Play.Until(() => Find(list, text) != null);
        return Find(list, text);
    }

    static ImageTextItem Member(string name)
    {
        // Only active member items are searched; First throws when the name is missing, which
        // fails the test.
        return Frames.guildWindow.guildMembersDrawer.GetComponentsInChildren<ImageTextItem>().First(i => i.text.text == name);
    }

    [Fact]
    public void GuildWindowOpensByTheGuildStatus()
    {
        Play.ToVillage();
        // Without a guild the button leads to the create-or-join frame and not to the guild
        // window.
        Play.PressGuildButton();
        Play.Until(() => Frames.createJoinGuild.IsShown);
        Assert.False(Frames.guildWindow.IsShown);
        // Hiding the frame brings the village back so the guild button can be pressed again.
        Singleton<GUIController>.Instance.HideCurrentFrame();

        InHilltop("active");
        OpenGuild();
        Assert.Equal("Hilltop", Frames.guildWindow.GuildData.name);
        Assert.Equal(Play.Account().Id, Frames.guildWindow.OwnMemberData.id);
        // The member drawer lists the two seeded members and the player; the shown names are
        // sorted before they are compared.
        Assert.Equal(new[] { "Anna", "Ben", Play.Account().Username }, Frames.guildWindow.guildMembersDrawer.GetComponentsInChildren<ImageTextItem>().Select(i => i.text.text).OrderBy(n => n));
    }

    [Fact]
    public void CreatingAGuildMakesThePlayerItsAdmin()
    {
        Play.ToVillage();
        Play.PressGuildButton();
        Play.Until(() => Frames.createJoinGuild.IsShown);
        Click(Frames.createJoinGuild.createGuildButton);
        Play.Until(() => Frames.createGuild.IsShown);
        // The name is typed straight into the input field before the accept button is pressed by
        // name.
        Frames.createGuild.inputField.text = "Riverside";
        Assert.True(GameHost.Press("acceptButton"));
        Play.Until(() => Frames.guildWindow.IsShown);

        // The new guild is found through the id the server stored on the player's account, so its
        // name and the window's guild id can be checked against the server.
        GameServer.Guild guild = Play.Server.Guilds[Play.Account().GuildId];
        Assert.Equal("Riverside", guild.Name);
        Assert.True(Play.Account().IsAdmin);
        Assert.Equal(guild.Id, Frames.guildWindow.GuildData.id);
        Assert.True(Frames.guildWindow.OwnMemberData.is_admin);
        // The only admin may leave while nobody else is in the guild.
        Assert.True(Home.LeaveButton.interactable);
    }

    [Fact]
    public void JoiningAGuildFromTheListOpensIt()
    {
        Play.ToVillage();
        OpenGuildList();
        ScrollListEntry row = Row(Frames.joinGuild, "Hilltop");
        // The third text reads members over capacity: two seeded members of twenty places.
        Assert.Equal("2/20", row.TertiaryText.text);
        Click(row.InteractButton);
        Play.Until(() => Frames.confirmationDialoge.IsShown);
        // The server already shows the player as an active member while the dialog is still open;
        // accepting it only leads on to the guild window.
        Assert.Equal("active", Play.Account().GuildStatus);
        Assert.Equal(Hilltop.Id, Play.Account().GuildId);

        Click(Frames.confirmationDialoge.AcceptButton);
        Play.Until(() => Frames.guildWindow.IsShown);
        // The count went from 2 to 3 with the player.
        Assert.Equal("3/20", Home.MembersText.text);
    }

    [Fact]
    public void AFullGuildCannotBeJoinedUntilRoomFrees()
    {
        Play.ToVillage();
        // With capacity equal to the two members the row reads 2/2 and its join button is
        // disabled.
        Hilltop.Capacity = 2;
        OpenGuildList();
        ScrollListEntry row = Row(Frames.joinGuild, "Hilltop");
        Assert.Equal("2/2", row.TertiaryText.text);
        Assert.False(row.InteractButton.interactable);

        Hilltop.Capacity = 3;
        OpenGuildList();
        // After capacity rises to 3 the list is opened again, and Until waits for the row text to
        // read 2/3 before the button is checked.
        Play.Until(() => Row(Frames.joinGuild, "Hilltop").TertiaryText.text == "2/3");
        Assert.True(Row(Frames.joinGuild, "Hilltop").InteractButton.interactable);
    }

    [Fact]
    public void AcceptingAnInvitationMakesThePlayerAMember()
    {
        Play.ToVillage();
        // An invited account gets a confirmation dialog with the invitation instead of the guild
        // window.
        InHilltop("invited");
        Play.PressGuildButton();
        Play.Until(() => Frames.confirmationDialoge.IsShown);
        Assert.Equal("Hilltop invites you to join.", Frames.confirmationDialoge.BodyText.text);
        Click(Frames.confirmationDialoge.YesButton);

        // Yes makes the server status active, after which a second dialog reports the join.
        Play.Until(() => Play.Account().GuildStatus == "active");
        Play.Until(() => Frames.confirmationDialoge.IsShown);
        Assert.Equal("You joined Hilltop.", Frames.confirmationDialoge.BodyText.text);
    }

    [Fact]
    public void DecliningAnInvitationLeavesTheGuild()
    {
        Play.ToVillage();
        InHilltop("invited");
        Play.PressGuildButton();
        Play.Until(() => Frames.confirmationDialoge.IsShown);
        Click(Frames.confirmationDialoge.NoButton);
        // Declining clears both the status and the guild id on the server.
        Play.Until(() => Play.Account().GuildStatus == "none");
        Assert.Equal(0, Play.Account().GuildId);
    }

    [Fact]
    public void AnAdminInvitesAPlayerFromTheList()
    {
        Play.ToVillage();
        // A fresh account with no guild, so it is one that may be invited.
        GameServer.Account carl = Play.Server.NewAccount(null);
        InHilltop("active", true);
        OpenGuild();
        Click(Frames.guildWindow.guildMembersDrawer.InviteButton);
        ScrollListEntry row = Row(Frames.inviteToGuild, carl.Username);
        // Players already in a guild can't be invited.
        Assert.False(Row(Frames.inviteToGuild, "Ben").InteractButton.interactable);
        Click(row.InteractButton);

        Play.Until(() => carl.GuildStatus == "invited");
        Assert.Equal(Hilltop.Id, carl.GuildId);
        // Once invited, the same row's button is disabled, so a second invitation can't be sent.
        Assert.False(row.InteractButton.interactable);
    }

    [Fact]
    public void ThePlayerListShowsThePlayersAvatars()
    {
        Play.ToVillage();
        GameServer.Account carl = Play.Server.NewAccount(null);
        // The avatar url points at an endpoint of the test server.
        carl.AvatarUrl = Play.Server.Url + "/api/serverstatus";
        InHilltop("active", true);
        OpenGuild();
        Click(Frames.guildWindow.guildMembersDrawer.InviteButton);
        ScrollListEntry row = Row(Frames.inviteToGuild, carl.Username);
        // The row's icon counts as loaded once its sprite is named after that url; a longer limit
        // is given for the download.
        Play.Until(() => row.MainIcon.sprite != null && row.MainIcon.sprite.name == carl.AvatarUrl, 10);
    }

    [Fact]
    public void LeavingTheGuildAfterConfirming()
    {
        Play.ToVillage();
        InHilltop("active");
        OpenGuild();
        Click(Home.LeaveButton);
        Play.Until(() => Frames.confirmationDialoge.IsShown);
        Click(Frames.confirmationDialoge.YesButton);
        Play.Until(() => Play.Account().GuildStatus == "none");

        // After leaving, the guild button leads to the create-or-join frame again.
        Play.PressGuildButton();
        Play.Until(() => Frames.createJoinGuild.IsShown);
    }

    [Fact]
    public void TheOnlyAdminCannotLeaveOthersBehind()
    {
        Play.ToVillage();
        // Taking the other admin's flag leaves the player as the only admin while others are still
        // members; compare a guild created alone, where leave stays enabled.
        Player("Anna").IsAdmin = false;
        InHilltop("active", true);
        OpenGuild();
        Assert.False(Home.LeaveButton.interactable);
    }

    [Fact]
    public void AnAdminPromotesDemotesAndKicksAMember()
    {
        Play.ToVillage();
        InHilltop("active", true);
        OpenGuild();
        PlayerContextPanel panel = Frames.guildWindow.guildMembersDrawer.MemberInfo;
        // shown, closed by a second tap and shown again
        for (int i = 0; i < 3; i++)
        {
            Click(Member("Ben").buttonComponent);
        }
        // The same button promotes a member who is not an admin and demotes one who is, as the
        // next steps show.
        Click(panel.PromoteButton);
        // Polls the window's member data, which changes after the server answers; the server
        // account is checked after.
        Play.Until(() => Frames.guildWindow.GuildData.member_list.First(m => m.username == "Ben").is_admin);
        Assert.True(Player("Ben").IsAdmin);

        Click(Member("Ben").buttonComponent);
        Click(panel.PromoteButton);
        Play.Until(() => !Frames.guildWindow.GuildData.member_list.First(m => m.username == "Ben").is_admin);
        Assert.False(Player("Ben").IsAdmin);

        Click(Member("Ben").buttonComponent);
        // Kicking drops the member from the window's list and resets their server status to none.
        Click(panel.KickButton);
        Play.Until(() => Frames.guildWindow.GuildData.member_list.All(m => m.username != "Ben"));
        Assert.Equal("none", Player("Ben").GuildStatus);
    }

    [Fact]
    public void OnlyAdminsMayInviteKickPromoteAndDemote()
    {
        Play.ToVillage();
        InHilltop("active");
        OpenGuild();
        PlayerContextPanel panel = Frames.guildWindow.guildMembersDrawer.MemberInfo;
        // Without admin rights the invite button is disabled and the member panel only offers a
        // visit.
        Assert.False(Frames.guildWindow.guildMembersDrawer.InviteButton.interactable);
        Click(Member("Ben").buttonComponent);
        Assert.False(panel.KickButton.gameObject.activeSelf);
        Assert.False(panel.PromoteButton.gameObject.activeSelf);
        Assert.True(panel.VisitButton.gameObject.activeSelf);
        Singleton<GUIController>.Instance.HideCurrentFrame();

        // The admin flag is set on the server and the window is opened again to pick it up.
        Play.Account().IsAdmin = true;
        OpenGuild();
        Assert.True(Frames.guildWindow.guildMembersDrawer.InviteButton.interactable);
        Click(Member("Anna").buttonComponent);
        Assert.True(panel.KickButton.gameObject.activeSelf);
        // The other member is already an admin, so the promote button's label reads Demote.
        Assert.Equal("Demote", panel.PromoteButton.GetComponentInChildren<Text>(true).text);
    }

    [Fact]
    public void AnAdminApprovesAJoinRequest()
    {
        Play.ToVillage();
        GameServer.Account carl = Play.Server.NewAccount(null);
        carl.GuildId = Hilltop.Id;
        carl.GuildStatus = "pending";
        InHilltop("active", true);
        OpenGuild();
        // A pending player is listed in the member drawer, and tapping them opens the approval
        // dialog at once.
        Click(Member(carl.Username).buttonComponent);
        Assert.True(Frames.confirmationDialoge.IsShown);
        Click(Frames.confirmationDialoge.YesButton);
        Play.Until(() => carl.GuildStatus == "active");
    }

    [Fact]
    public void APendingPlayerSeesTheRequestAndMayWithdrawIt()
    {
        Play.ToVillage();
        InHilltop("pending");
        Play.PressGuildButton();
        Play.Until(() => Frames.confirmationDialoge.IsShown);
        Assert.Equal("Your request to Hilltop is pending.", Frames.confirmationDialoge.BodyText.text);
        // Yes here withdraws the request and clears the status.
        Click(Frames.confirmationDialoge.YesButton);
        Play.Until(() => Play.Account().GuildStatus == "none");
    }

    [Fact]
    public void GuildTabsShowTheRankingAndTheTradeRequests()
    {
        Play.ToVillage();
        // Guild xp set on the server shows as the third text of the guild's leaderboard row, with
        // rank 1 as its main text.
        Hilltop.Xp = 120;
        InHilltop("active");
        OpenGuild();
        Frames.guildWindow.leaderboardTab.isOn = true;
        // The whole window is searched, so the row is found in whichever tab is on.
        ScrollListEntry row = Row(Frames.guildWindow, "Hilltop");
        Assert.Equal("1", row.MainText.text);
        Assert.Equal("120", row.TertiaryText.text);

        InventoryController inventory = GameMaster.Instance.Inventory;
        // Four buns in stock; the request takes three and pays 30 soft, so 4 − 3 = 1 bun is left
        // and soft rises by 30.
        inventory["bun"] = 4;
        int soft = inventory["soft"];
        Frames.guildWindow.tradeTab.isOn = true;
        GuildRequestedItem bun = Frames.guildWindow.GetComponentsInChildren<GuildRequestedItem>().First(r => r.RequestData.asset_id == "bun");
        Click(bun.GetComponent<Button>());
        Assert.Equal(1, inventory["bun"]);
        Assert.Equal(soft + 30, inventory["soft"]);
        Assert.True(Frames.confirmationDialoge.IsShown);
        // the same request can't be accepted twice
        Assert.False(bun.GetComponent<Button>().interactable);
    }

    [Fact]
    public void FriendsListShowsThePlayersAndSharesAnInvite()
    {
        Play.ToVillage();
        Assert.True(GameHost.Press("friendListButton"));
        // Waits for the list to fill, then compares the names of all other accounts on the server
        // with the shown names, both sorted.
        Play.Until(() => Frames.friendsMenu.GetComponentsInChildren<ImageTextItem>().Any(i => i.text.text == "Ben"));
        string[] others = Play.Server.Accounts.Values.Where(a => a != Play.Account()).Select(a => a.Username).OrderBy(n => n).ToArray();
        Assert.Equal(others, Frames.friendsMenu.GetComponentsInChildren<ImageTextItem>().Select(i => i.text.text).OrderBy(n => n));

        // The invite goes out through the sharing plugin, whose last shared text and link are
        // checked.
        Click(Frames.friendsMenu.InviteFriendButton);
        Assert.Equal("Come and build a village with me!", Sharing.LastShared.Text);
        Assert.Equal("https://example.com/village/invite", Sharing.LastShared.URL);
    }

    [Fact]
    public void VisitingAFriendShowsTheirVillageAndHomeBringsThePlayerBack()
    {
        Play.ToVillage();
        GameServer.Account anna = Player("Anna");
        BuildingManager buildings = GameMaster.Instance.BuildingManager;
        Assert.True(GameHost.Press("friendListButton"));
        ImageTextItem row = null;
        // The row variable is set inside the lambda, so the wait ends with the found row in hand.
        Play.Until(() => (row = Frames.friendsMenu.GetComponentsInChildren<ImageTextItem>().FirstOrDefault(i => i.text.text == "Anna")) != null);
        Click(row.buttonComponent);
        Click(Frames.friendsMenu.PlayerInfo.VisitButton);
        // VillagesLoaded counts village loads: 1 for the player's own at start, 2 once the visited
        // village is in, 3 after going home.
        Play.Until(() => GameHost.VillagesLoaded == 2, 30);

        Assert.Equal(anna.Id, GameMaster.Instance.ServerController.PlayerToVisit);
        // Every building of the visited account exists and the player's own first building does
        // not, so the whole village was swapped.
        Assert.All(anna.Buildings, b => Assert.NotNull(buildings.GetBuilding(b.id)));
        Assert.Null(buildings.GetBuilding(Play.Account().Buildings[0].id));
        // The visit bar shows the host's name and as many actions as the player has gift pickups
        // left.
        Play.Until(() => Frames.visitPlayerGUI.PlayerNameText.text == "Anna" && Frames.visitPlayerGUI.ActionsLeftCount == Play.Account().GiftPickupsLeft);
        // The player's own GUI is hidden during the visit and shown again once home.
        Assert.False(Frames.ownGUI.gameObject.activeSelf);

        Click(Frames.visitPlayerGUI.HomeButton);
        Play.Until(() => GameHost.VillagesLoaded == 3, 30);
        Assert.All(Play.Account().Buildings, b => Assert.NotNull(buildings.GetBuilding(b.id)));
        Assert.True(Frames.ownGUI.gameObject.activeSelf);
        Assert.False(Frames.visitPlayerGUI.gameObject.activeSelf);
    }

    [Fact]
    public void LeaderboardRanksByKindPageByPage()
    {
        Play.ToVillage();
        // Ten new accounts plus the player and the two seeded accounts make 13, more than the 10
        // rows of one page.
        for (int i = 0; i < 10; i++)
        {
            Play.Server.NewAccount(null);
        }
        GUIFrameWindowLeaderboard board = Object.FindObjectOfType<GUIFrameWindowLeaderboard>();
        // The town hall is tapped through its controller rather than a finger before the
        // leaderboard button is pressed.
        GameMaster.Instance.BuildingManager.FindFirstBuildingWithAssetID("town_hall").Tapped();
        Assert.True(GameHost.Press("LeaderboardButton"));
        ScrollListEntry anna = Row(board, "Anna");
        Assert.Equal("1", anna.MainText.text);
        // Coins are shown with group separators of the current culture, so the expected text is
        // formatted the same way.
        Assert.Equal(1200.ToString("N0"), anna.TertiaryText.text);
        // Only the first page of 10 rows is loaded at first.
        Assert.Equal(10, board.GetComponentsInChildren<ScrollListEntry>().Length);

        // Scrolling to the end loads the next page (ranks 11 to 13).
        board.Scroll.verticalNormalizedPosition = 0f;
        // Row waits for an entry whose main text, the rank, reads 13.
        Row(board, "13");

        // The sort toggle is clicked with no pointer data; Find is checked for null first because
        // the list refills after the sort.
        board.SortXPButton.OnPointerClick(null);
        Play.Until(() => Find(board, "Anna") != null && Find(board, "Anna").TertiaryText.text == "200");
        Assert.Equal("1", Row(board, "Anna").MainText.text);
        // one sort is on at a time, and coins bring their order back
        Assert.False(board.SortCoinsButton.isOn);
        board.SortCoinsButton.OnPointerClick(null);
        Play.Until(() => Find(board, "Anna") != null && Find(board, "Anna").TertiaryText.text == 1200.ToString("N0"));
    }

    [Fact]
    public void TapsInAVisitedVillageOpenNothing()
    {
        Play.ToVillage();
        // The visit is started through the game state manager, without the friends list, and waits
        // for the second village load.
        GameMaster.Instance.GameStateManager.VisitPlayer(Player("Anna").Id);
        Play.Until(() => GameHost.VillagesLoaded == 2, 30);
        BuildingController farm = GameMaster.Instance.BuildingManager.FindFirstBuildingWithAssetID("farm");
        // The farm's centre is turned into a screen point, and a finger goes down and up there
        // without the free-spot search of the village helpers.
        Vector3 screen = CachedSingleton<CameraController>.Instance.cam.WorldToScreenPoint(farm.Center);
        LeanFinger finger = new LeanFinger(0, new Vector2(screen.x, screen.y));
        LeanTouch.RaiseFingerDown(finger);
        LeanTouch.RaiseFingerUp(finger);
        Play.Frames(0.5);
        // Half a second later no production window is open, so the tap opened nothing in the
        // visited village.
        Assert.False(Frames.buildingProductionWindow.IsShown);
    }
}
