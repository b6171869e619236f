/*
 * Shows the guild home tab: the guild's name, founder, member counts, founding month and year,
 * level, points and icon. It also shows the current guild quest's progress, with one pooled item
 * per requirement. DisplayGuildData is called from outside with a GuildData object, while Show
 * refreshes only the quest part from the quest manager. The buttons switch to the quest tab, open
 * the contribute window or ask for confirmation before leaving the guild.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class GuildHomePanel : WindowTab
{
    [Header("Civ Info Panel")]
    public TMPro.TextMeshProUGUI GuildNameText;

    public Text PointsText;
    public Text FounderText;
    public Text MembersText;
    public Text EstablishedText;
    public Text LevelText;

    [Header("Quest Panel")]
    public Toggle QuestTab;

    public GUIFrameWindowSelectGoods RequestPanel;
    public GUIFrameDrawerGuildMembers GuildMembersDrawer;

    public ProgressBar QuestProgressBar;
    public Text QuestNameText;
    public Button ContributeButton;
    public Button DetailsButton;
	public Button LeaveButton;

    public Transform QuestItemsContent;
    public ImageTextItem DummyItem;

    public Image guildIcon;

    private ItemPool<ImageTextItem, BalancingRequirement> questItemPool;

	private void Awake()
	{
		// Three quest entries are created up front and hidden; DisplayQuestItem fills each one
		// during FillPool.
		questItemPool = new ItemPool<ImageTextItem, BalancingRequirement>(DummyItem, QuestItemsContent, 5);
		questItemPool.PreFill(3);
		questItemPool.ItemModifiers += DisplayQuestItem;
		questItemPool.HideAll();

		LeaveButton.onClick.AddListener(LeaveGuildConfirmation);
        DetailsButton.onClick.AddListener(()=>QuestTab.isOn = true);
        ContributeButton.onClick.AddListener(()=>GUIController.Instance.frames.selectItemsWindow.DisplayGuildContribute());
    }

    public override void Show()
    {
        base.Show();

        DisplayGuildQuest();
    }

    public void DisplayGuildData(GuildData data)
    {
        GuildNameText.text= data.name;

        if(data.founder!=null)
            FounderText.text = data.founder.username;

        // Counts the admins and the active members so the leave rule below can be decided.
        int adminCount = 0;
        int membersActive = 0;
        foreach (var member in data.member_list)
        {
            if (member.is_admin)
                adminCount++;

            if (member.status == "active")
                membersActive++;
        }

        // Shows member_count, a slash, then members_counter.
        MembersText.text = data.member_count.ToString("N0") + "/" + data.members_counter;
        // Shows the month and the year joined by a dot, with no zero padding on the month.
        EstablishedText.text = data.created_at.Month.ToString()+"."+ data.created_at.Year.ToString();

        LevelText.text = string.Format(GameMaster.Instance.LocaManager.GetLocalisedString("gui", "neighbourhood_level"), data.level.ToString());

        PointsText.text = data.xp.ToString("N0");

        guildIcon.sprite = GameMaster.Instance.AssetBundleManager.GetGuildIconForLevel(data.level);

        GuildMembersDrawer.UpdateDisplay(data.member_list);

        GuildMemberData ownMemberData = Singleton<GUIController>.Instance.frames.guildWindow.OwnMemberData;
        // Blocks leaving only for the sole admin while the number of active members is not exactly
        // one: a single admin with five active members cannot leave, but an admin who is the only
        // active member can.
        LeaveButton.interactable = !(ownMemberData.is_admin && adminCount == 1 && membersActive != 1);
    }

    private void DisplayGuildQuest()
    {
        var guildQuest = GameMaster.Instance.QuestManager.CurrentGuildQuest;

        // With no current guild quest, the previous quest display is left as it was.
        if (guildQuest != null)
        {
            QuestNameText.text = guildQuest.ServerData.title;
            QuestProgressBar.SetValueInstant(guildQuest.GetCompletedPercentage());
            questItemPool.FillPool(guildQuest.TotalTargetRequirements);
        }
    }

    private void DisplayQuestItem(ImageTextItem item, BalancingRequirement req)
    {
        item.image.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + req.reference);
        // Shows the completed amount over the target amount, for example 3/10.
        item.text.text = GameMaster.Instance.QuestManager.CurrentGuildQuest.GetCompletedAmount(req).ToString("N0") + "/" + req.amount.ToString("N0");
    }

	private void LeaveGuildConfirmation()
	{

        // Yes runs GuildInteractions.Leave; No reopens the guild window with the guild data it
        // already holds.
        GUIController.Instance.frames.confirmationDialoge.Show(
            GUIFrameWindowConfirmation.WindowType.YesNo,
            GameMaster.Instance.LocaManager.GetLocalisedString("gui", "neighbourhood_leave_confirm_header"),
            GameMaster.Instance.LocaManager.GetLocalisedString("gui", "neighbourhood_leave_confirm_text"),
            GuildInteractions.Leave,
            () =>
            {
                GUIFrameWindowGuild guildWindow = GUIController.Instance.frames.guildWindow;
                guildWindow.ShowWithGuildData(guildWindow.GuildData);
            }
        );
    }
}
