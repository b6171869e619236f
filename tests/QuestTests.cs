/*
 * Checks quests, daily rewards, the confirmation dialog, achievements, the lottery and seasonal
 * and guild quests against the test server. Tests change the server's account, quest JSON or
 * achievements inside lock (Play.Server.Lock). The client then sees the change through
 * FetchNewQuests, ResyncWithServer or a game restart, and Play.Until waits for both sides to
 * agree. Quest and ServerQuest look up the same quest by key on the client and on the server.
 * SeasonalSquareAfterRestart and SeasonEndingAfterRestart chain restarts, so the VillagesLoaded
 * counts they wait for depend on how many loads came before. The lottery helpers open the window
 * and wait until its cards can be clicked.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class QuestTests
{
    static QuestManager Quests { get { return GameMaster.Instance.QuestManager; } }

    static GUIController Gui { get { return Singleton<GUIController>.Instance; } }

    /// <summary>
    /// Returns null while no quest with that key is loaded, which lets tests wait for a quest to
    /// arrive.
    /// </summary>
    static QuestController Quest(string key)
    {
        return Quests.currentQuests.Values.FirstOrDefault(q => q.ServerData.key == key);
    }

    /// <summary>
    /// Takes the server lock itself. Callers that already hold it, as several blocks below do, take
    /// it again on the same thread, which a C# lock allows.
    /// </summary>
    static JObject ServerQuest(string key)
    {
        lock (Play.Server.Lock) return Play.Account().Quests.FirstOrDefault(q => (string)q["key"] == key);
    }

    [Fact]
    public void QuestsLoadAndAnExpiredOneIsReplaced()
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();
        // The client's quest ids match the server's. Both are sorted first, so the order of
        // loading does not matter.
        Assert.Equal(account.Quests.Select(q => (int)q["id"]).OrderBy(i => i), Quests.currentQuests.Keys.OrderBy(i => i));
        Assert.IsType<QuestControllerStandard>(Quest("stquest_wheat"));
        // below level 2 no daily reward is asked for
        Assert.False(Gui.frames.dailyRewards.IsShown);
        // The -1 shows that the server has not started the daily reward sequence.
        Assert.Equal(-1, account.DailyIndex);

        // the server hands out a daily quest that ends in two seconds
        lock (Play.Server.Lock)
        {
            // The first daily quest gets the new id 9000 and an end two seconds ahead in server
            // time, so the client meets it as a new quest.
            JObject daily = account.Quests.First(q => (string)q["category"] == "daily_quest");
            daily["id"] = 9000;
            daily["ending_at"] = GameServer.Server.Time(GameServer.Server.Now.AddSeconds(2));
        }
        // The fetch brings the quest in without a restart.
        Quests.FetchNewQuests();
        Play.Until(() => Quests.GetQuest(9000) != null);
        // Its bar item is kept to check that it leaves the quest bar together with the quest.
        QuestBarItem item = ((QuestControllerStandard)Quests.GetQuest(9000)).questBarItem;

        // Once the quest ends, the client drops it.
        Play.Until(() => Quests.GetQuest(9000) == null, 10);
        Play.Until(() => item == null);
        // and the next daily quest takes its place
        Play.Until(() =>
        {
            // The lock is taken inside each poll, because the server changes its quest list while
            // the test waits.
            lock (Play.Server.Lock)
            {
                JObject next = account.Quests.FirstOrDefault(q => (string)q["category"] == "daily_quest");
                // The replacement must have a new id and must also be loaded on the client.
                return next != null && (int)next["id"] != 9000 && Quests.GetQuest((int)next["id"]) != null;
            }
        }, 15);
    }

    [Fact]
    public void OpeningAQuestMarksItSeenAndTakesTheReplysChanges()
    {
        Play.ToVillage();
        QuestControllerStandard quest = (QuestControllerStandard)Quest("stquest_wheat");
        Assert.Equal(NotificationState.fresh, quest.NotificationState);
        // Three wheat are added on the server only, and the reply to the open carries the new
        // count.
        lock (Play.Server.Lock) Play.Server.Add(Play.Account(), "wheat", 3);

        // Opening the quest sends the seen mark, and the reply marks it completed.
        quest.questBarItem.ButtonComponent.onClick.Invoke();

        Assert.True(Gui.frames.questInfoStandard.IsShown);
        Play.Until(() => quest.NotificationState == NotificationState.completed);
        Assert.Equal("completed", (string)ServerQuest("stquest_wheat")["status"]);
        // The 5 wheat held at the start plus the 3 added give 8 toward the target.
        Assert.Equal(8, quest.GetCompletedAmount(quest.TotalTargetRequirements[0]));
    }

    [Fact]
    public void ClaimingACompletedStandardQuestGrantsItsRewards()
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();
        QuestControllerStandard quest = (QuestControllerStandard)Quest("stquest_wheat");
        // 5 wheat on top of the 5 held make the 10 that the wait below checks for.
        lock (Play.Server.Lock) Play.Server.Add(account, "wheat", 5);
        // Both the inventory and the quests are fetched, so the client sees the completion.
        GameMaster.Instance.Inventory.ResyncWithServer();
        Quests.FetchNewQuests();
        Play.Until(() => quest.NotificationState == NotificationState.completed && GameMaster.Instance.Inventory["wheat"] == 10);
        int soft = account["soft"];

        quest.questBarItem.ButtonComponent.onClick.Invoke();
        // For a completed quest the accept button shows.
        Assert.True(Gui.frames.questInfoStandard.AcceptButton.gameObject.activeSelf);
        Gui.frames.questInfoStandard.AcceptButton.onClick.Invoke();

        Play.Until(() => Quests.GetQuest(quest.ServerData.id) == null);
        Assert.False(Gui.frames.questInfoStandard.IsShown);
        // The 10 held less the quest's 8 leaves 2 on both sides.
        Assert.Equal(2, GameMaster.Instance.Inventory["wheat"]);
        Assert.Equal(1, GameMaster.Instance.Inventory["standard_quest_count"]);
        Assert.Equal(2, account["wheat"]);
        Assert.Equal(soft + 60 + 100, account["soft"]); // with the first-quest achievement's 100
        Assert.Equal(1, account["standard_quest_count"]);
        // The claimed quest is gone from the server's list.
        Assert.Null(ServerQuest("stquest_wheat"));
    }

    [Fact]
    public void ClaimingACompletedVillageQuestAtItsBuildingGrantsItsRewards()
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();
        lock (Play.Server.Lock)
        {
            // A village square with id 8000 is placed at grid cell (8, 2), and 5 wheat are added;
            // the restart loads both.
            account.Buildings.Add(new GameServer.Building { id = 8000, asset_id = "village_square", grid_pos_x = 8, grid_pos_z = 2 });
            Play.Server.Add(account, "wheat", 5);
        }
        Singleton<SceneLoadingManager>.Instance.RestartGame();
        Play.Until(() => GameHost.VillagesLoaded == 2, 30);
        // The village quest arrives after the load, so it is awaited.
        Play.Until(() => Quest("vquest_square") != null);
        QuestController quest = Quest("vquest_square");
        Assert.IsType<QuestControllerVillage>(quest);
        Assert.Equal(NotificationState.completed, quest.NotificationState);
        BuildingController square = GameMaster.Instance.BuildingManager.GetBuilding(8000);
        // While the quest is open, the square shows quest step 0's model and hides the
        // before-quest model.
        Assert.True(square.transform.Find("mdl/QUEST/pref_vquest_square/step_0").gameObject.activeSelf);
        Assert.False(square.transform.Find("mdl/BEFORE_QUEST").gameObject.activeSelf);
        int soft = account["soft"];

        // Tapping the square opens the village quest window, where accept claims the quest.
        square.Tapped();
        Assert.True(Gui.frames.questInfoVillage.IsShown);
        Gui.frames.questInfoVillage.acceptButton.onClick.Invoke();

        Play.Until(() => Quests.GetQuest(quest.ServerData.id) == null);
        // The quest takes all the wheat held.
        Assert.Equal(0, GameMaster.Instance.Inventory["wheat"]);
        Assert.Equal(0, account["wheat"]);
        Assert.Equal(soft + 100, account["soft"]);
        // the town hall counts the quest as the server does
        GameMaster.Instance.BuildingManager.FindFirstBuildingWithAssetID("town_hall").Tapped();
        Assert.Equal(account["village_quest_count"].ToString(), Gui.frames.townhallWindow.VillageQuestsText.text);
        // The claimed quest's id is gone from the server's list.
        lock (Play.Server.Lock) Assert.DoesNotContain(account.Quests, q => (int)q["id"] == quest.ServerData.id);
    }

    [Fact]
    public void FromLevelTwoTheDailyRewardWindowGrantsTodaysReward()
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();
        lock (Play.Server.Lock)
        {
            // 50 more xp reach level 2, where the daily reward shows.
            Play.Server.Add(account, "xp", 50);
            // The reward was last claimed yesterday at index 2, so the load moves to index 3.
            account.DailyDay = GameServer.Server.Now.Date.AddDays(-1);
            account.DailyIndex = 2;
        }
        Singleton<SceneLoadingManager>.Instance.RestartGame();
        GUIFrameWindowDailyRewards window = null;
        Play.Until(() => GameHost.VillagesLoaded == 2 && (window = Gui.frames.dailyRewards).IsShown, 30);
        // The claimed chest is disabled, today's chest is highlighted and the next one is plain.
        Assert.True(window.chests[2].animator.GetBool("DISABLED"));
        Assert.True(window.chests[3].animator.GetBool("HIGHLIGHTED"));
        Assert.True(window.chests[4].animator.GetBool("NORMAL"));
        Assert.Equal(3, account.DailyIndex);
        // The server already holds 10 wheat, 5 over the 5 held, before accept is pressed.
        Assert.Equal(10, account["wheat"]);

        // Accept closes the window, and the client shows the wheat at once.
        window.acceptButton.onClick.Invoke();

        Assert.False(window.IsShown);
        Assert.Equal(10, GameMaster.Instance.Inventory["wheat"]);
        // Two frames' worth later the coins agree with the server.
        Play.Frames(2);
        Assert.Equal(account["soft"], GameMaster.Instance.Inventory["soft"]);
        Assert.Equal(account["hard"], GameMaster.Instance.Inventory["hard"]);
    }

    [Fact]
    public void ConfirmationDialogRunsTheChosenCallbackOnceAndCloses()
    {
        Play.ToVillage();
        GUIFrameWindowConfirmation dialog = Gui.frames.confirmationDialoge;
        int yes = 0, no = 0;
        // Yes and No each have a counter, so a callback that runs twice, or the wrong callback,
        // shows in the counts.
        dialog.Show(GUIFrameWindowConfirmation.WindowType.YesNo, "Title", "Body", () => yes++, () => no++);
        Assert.True(dialog.IsShown);
        Assert.Equal("Body", dialog.BodyText.text);
        // A YesNo dialog hides the Accept button.
        Assert.False(dialog.AcceptButton.gameObject.activeSelf);
        // The background close is disabled while the dialog asks.
        Assert.False(Gui.backgroundCloseButton.interactable);

        dialog.YesButton.onClick.Invoke();

        Assert.False(dialog.IsShown);
        Assert.Equal(1, yes);
        Assert.Equal(0, no);
        // Closing the dialog gives the background close back.
        Assert.True(Gui.backgroundCloseButton.interactable);
    }

    [Fact]
    public void ConfirmationCallbacksDoNotCarryOverToTheNextShow()
    {
        Play.ToVillage();
        GUIFrameWindowConfirmation dialog = Gui.frames.confirmationDialoge;
        int first = 0, second = 0;
        // Only a yes callback is given, and No closes the dialog without running it.
        dialog.Show(GUIFrameWindowConfirmation.WindowType.YesNo, "Title", "Body", () => first++);
        dialog.NoButton.onClick.Invoke();
        Assert.False(dialog.IsShown);

        // Shown again as an Accept dialog with a new callback. The first callback must not run.
        dialog.Show(GUIFrameWindowConfirmation.WindowType.Accept, "Title", "Body", () => second++);
        Assert.False(dialog.YesButton.gameObject.activeSelf);
        dialog.AcceptButton.onClick.Invoke();
        // The second press finds the dialog closed and runs nothing.
        dialog.AcceptButton.onClick.Invoke();

        Assert.Equal(0, first);
        Assert.Equal(1, second);
        Assert.False(dialog.IsShown);
    }

    [Fact]
    public void AReachedAchievementPopsUpGrantsItsRewardAndShowsInTheList()
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();
        // 5 more wheat make 10, which reaches the achievement's first stage.
        lock (Play.Server.Lock) Play.Server.Add(account, "wheat", 5);
        int hard = GameMaster.Instance.Inventory["hard"];

        // any gamestate reply brings the reached stage: here the one that marks a quest seen
        ((QuestControllerStandard)Quest("stquest_wheat")).questBarItem.ButtonComponent.onClick.Invoke();
        AchievementPopupController popup = Gui.achievementPopup;
        Play.Until(() => popup.IsShown);
        Assert.Equal("Farmer", popup.achievementText.text);
        // The server holds stage 1 for the achievement.
        Assert.Equal(1, account.AchievementStages["ach_wheat"]);
        Play.Until(() => !popup.IsShown, 5);
        // Its reward of 2 hard arrives after the popup.
        Play.Until(() => GameMaster.Instance.Inventory["hard"] == hard + 2, 5);
        Assert.Equal(account["hard"], GameMaster.Instance.Inventory["hard"]);

        GameMaster.Instance.BuildingManager.FindFirstBuildingWithAssetID("town_hall").Tapped();
        Assert.True(GameHost.Press("AchievementsButton"));
        AchievementsEntry entry = null;
        Play.Until(() => (entry = Object.FindObjectsOfType<AchievementsEntry>().FirstOrDefault(e => e.title.text == "Farmer")) != null);
        // 10 of 50 wheat gives 10 / 50 = 0.2 on the slider.
        Assert.Equal("10 / 50", entry.progress.text);
        Assert.Equal("Own 50 wheat.", entry.description.text);
        Assert.Equal(0.2f, entry.slider.value, 3);
    }

    [Fact]
    public void AnAchievementWithoutARewardShowsNoneInItsReusedRow()
    {
        Play.ToVillage();
        GameMaster.Instance.BuildingManager.FindFirstBuildingWithAssetID("town_hall").Tapped();
        Assert.True(GameHost.Press("AchievementsButton"));
        AchievementsEntry entry = null;
        Play.Until(() => (entry = Object.FindObjectsOfType<AchievementsEntry>().FirstOrDefault(e => e.title.text == "Helper")) != null);
        // At first the row shows a reward.
        Assert.True(entry.rewardImage.enabled);
        // Closing the list lets it be built again.
        Assert.True(GameHost.Press("backgroundCloseButton"));

        // The first stage of the server's third achievement loses its EARN, so that stage has no
        // reward.
        lock (Play.Server.Lock) ((JObject)Play.Server.Achievements[2]["stages"][0]).Remove("EARN");
        GameMaster.Instance.BuildingManager.FindFirstBuildingWithAssetID("town_hall").Tapped();
        Assert.True(GameHost.Press("AchievementsButton"));
        // One frame lets the list fill again.
        Play.Frames(1);
        entry = Object.FindObjectsOfType<AchievementsEntry>().First(e => e.title.text == "Helper");
        // When the row is reused, the reward image, the amount and the arrow tip are all hidden.
        Assert.False(entry.rewardImage.enabled);
        Assert.False(entry.rewardAmount.enabled);
        Assert.False(entry.progressBarArrowTip.enabled);
    }

    /// <summary>The lottery window, opened by its HUD button.</summary>
    static Lottery.LotteryGUIFrameWindow OpenLottery()
    {
        // Presses the HUD button by name, then finds the window in the scene.
        Assert.True(GameHost.Press("LotteryButton"));
        return Object.FindObjectOfType<Lottery.LotteryGUIFrameWindow>();
    }

    static Lottery.CardController[] ReadyCards(int count)
    {
        Lottery.CardController[] cards = null;
        // Waits until exactly count cards exist and every one can be clicked, and keeps the array
        // from the last poll.
        Play.Until(() => (cards = Object.FindObjectsOfType<Lottery.CardController>()).Length == count && cards.All(c => c.GetComponent<Button>().interactable), 15);
        return cards;
    }

    [Fact]
    public void TheLotteryIsPaidOnTheSecondStartClickAndThePickedCardGivesThePrize()
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();
        Lottery.LotteryGUIFrameWindow window = OpenLottery();
        Lottery.LotteryWelcomePanel welcome = window.LotteryManager.WelcomePanel;
        // The start button shows the price of 5.
        Assert.Equal("5", welcome.StartButton.ButtonText.text);
        int hard = GameMaster.Instance.Inventory["hard"];

        // The first click only arms the button, and the game panel stays hidden.
        welcome.StartButton.ButtonComponent.onClick.Invoke();
        Assert.False(window.LotteryManager.GamePanel.gameObject.activeSelf);
        // The second click pays the 5 hard at once.
        welcome.StartButton.ButtonComponent.onClick.Invoke();

        Assert.Equal(hard - 5, GameMaster.Instance.Inventory["hard"]);
        Lottery.CardController[] cards = ReadyCards(5);
        Assert.Equal(hard - 5, account["hard"]);
        // The prize is the first EARN of the first entry in the server's lottery list.
        JToken prize = account.Lottery[0]["actions"]["EARN"][0];
        string reference = (string)prize["r"];

        // whichever card is picked, it is turned to show the prize the server deals next
        cards[0].GetComponent<Button>().onClick.Invoke();
        // The picked card shows that prize's good.
        Assert.Equal(reference, cards[0].Good.GoodData.asset_id);
        // After the draw, the server's lottery list shrinks to 4 and 4 cards remain.
        Play.Until(() => account.Lottery.Count == 4, 10);
        Play.Until(() => account[reference] == GameMaster.Instance.Inventory[reference], 10);
        Assert.Equal(4, Object.FindObjectsOfType<Lottery.CardController>().Length);
    }

    [Fact]
    public void AClickElsewhereDisarmsTheTwoClickConfirmButton()
    {
        Play.ToVillage();
        Lottery.LotteryGUIFrameWindow window = OpenLottery();
        AdditionalConfirmButton start = window.LotteryManager.WelcomePanel.StartButton;
        int hard = GameMaster.Instance.Inventory["hard"];

        start.ButtonComponent.onClick.Invoke();
        // The first click sets CONFIRMATION, the armed state.
        Assert.True(start.GetComponent<Animator>().GetBool("CONFIRMATION"));
        // A mouse press elsewhere clears the armed state within the next frames.
        Input.PressMouse(new Vector3(500, 500, 0));
        Play.Frames(0.1);
        Assert.False(start.GetComponent<Animator>().GetBool("CONFIRMATION"));
        // This click only arms the button again, so no hard is paid and no game panel shows.
        start.ButtonComponent.onClick.Invoke();

        Assert.Equal(hard, GameMaster.Instance.Inventory["hard"]);
        Assert.False(window.LotteryManager.GamePanel.gameObject.activeSelf);
    }

    static BuildingController SeasonalSquareAfterRestart(GameServer.Account account, int wheat)
    {
        lock (Play.Server.Lock)
        {
            // The seasonal square gets id 8001 at grid cell (8, 2).
            account.Buildings.Add(new GameServer.Building { id = 8001, asset_id = "seasonal_square", grid_pos_x = 8, grid_pos_z = 2 });
            // Adds the difference, so the server holds exactly the wheat asked for. A negative
            // difference takes wheat away.
            Play.Server.Add(account, "wheat", wheat - account["wheat"]);
        }
        Singleton<SceneLoadingManager>.Instance.RestartGame();
        // Waits for the load and for the seasonal quest to be set.
        Play.Until(() => GameHost.VillagesLoaded == 2 && Quests.CurrentSeasonalQuest != null, 30);
        return GameMaster.Instance.BuildingManager.GetBuilding(8001);
    }

    [Fact]
    public void ContributingToTheSeasonalQuestFillsItsStageShareUpToWhatIsMissing()
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();
        // All flour is taken away, so the stage after the wheat finds none.
        lock (Play.Server.Lock) Play.Server.Add(account, "flour", -account["flour"]);
        BuildingController square = SeasonalSquareAfterRestart(account, 30);
        GUIFrameWindowQuestInfoSeasonalContribute window = Gui.frames.questInfoSeasonalContribute;

        square.Tapped();
        Assert.True(window.IsShown);
        GoodAmountSelector selector = window.goodAmountSelector;
        // The stage asks for 10 and none has been given.
        Play.Until(() => window.contributeSliderHandleLabel.text == "0 / 10");
        // The maximum is what the stage lacks, 10, which is less than the 30 held.
        Assert.Equal(10, selector.MaxGoodAmount);
        // Four pluses from the starting 1 make 5.
        for (int i = 0; i < 4; i++)
        {
            selector.PlusButton.onClick.Invoke();
        }
        selector.acceptButton.onClick.Invoke();

        // no second donation while the first is pending
        Assert.False(selector.acceptButton.interactable);
        // 30 less 5 gives 25, taken at once.
        Assert.Equal(25, GameMaster.Instance.Inventory["wheat"]);
        Play.Until(() => window.contributeSliderHandleLabel.text == "5 / 10");
        // The maximum is now the 5 still lacking.
        Assert.Equal(5, selector.MaxGoodAmount);
        Assert.Equal(25, account["wheat"]);
        // The server records the 5 given.
        Assert.Equal(5, (int)ServerQuest("seasonal_harvest")["actions"]["IS"][0]["a"]);
        Play.Until(() => selector.acceptButton.interactable);
        // one stage of three, half given
        Assert.InRange(window.contributeMeter.value, 0.15f, 1f / 6f + 0.001f);

        // the rest completes the stage: the window goes on to the next, flour, none of it held
        for (int i = 0; i < 4; i++)
        {
            selector.PlusButton.onClick.Invoke();
        }
        selector.acceptButton.onClick.Invoke();
        Play.Until(() => window.contributeSliderHandleLabel.text == "0 / 10");
        // The server has moved on to stage 2.
        Assert.Equal(2, (int)ServerQuest("seasonal_harvest")["current_stage"]);
        Assert.Equal("flour", selector.SelectedGood.asset_id);
        // With no flour held, accept is disabled.
        Assert.False(selector.acceptButton.interactable);
        // with flour held, the window opened again offers one to give
        lock (Play.Server.Lock) Play.Server.Add(account, "flour", 3);
        GameMaster.Instance.Inventory.ResyncWithServer();
        Play.Until(() => GameMaster.Instance.Inventory["flour"] == 3);
        // Closing the window and tapping again rebuilds it with the flour now held.
        Gui.HideCurrentFrame();
        square.Tapped();
        Play.Until(() => window.contributeSliderHandleLabel.text == "0 / 10" && selector.acceptButton.interactable);
        // The selector starts at one.
        Assert.Equal(1, selector.CurrentGoodAmount);
    }

    /// <summary>The seasonal square's quest, changed on the server and set to end in 3 s, loaded again by a restart; its id.</summary>
    static int SeasonEndingAfterRestart(GameServer.Account account, System.Action<JObject> change)
    {
        // The square is added with 10 wheat held.
        SeasonalSquareAfterRestart(account, 10);
        lock (Play.Server.Lock)
        {
            JObject quest = ServerQuest("seasonal_harvest");
            // change runs on the server quest before the end time is set.
            change(quest);
            quest["ending_at"] = GameServer.Server.Time(GameServer.Server.Now.AddSeconds(3));
        }
        Singleton<SceneLoadingManager>.Instance.RestartGame();
        // The helper's own restart was load 2, so this one is 3.
        Play.Until(() => GameHost.VillagesLoaded == 3 && Quests.CurrentSeasonalQuest != null, 30);
        return Quests.CurrentSeasonalQuest.ServerData.id;
    }

    [Fact]
    public void AnEndedSeasonalQuestShowsItsFinalRewardsClaimedOnClose()
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();
        // the first stage is done and the season ends while the game runs
        int id = SeasonEndingAfterRestart(account, quest => quest["current_stage"] = 2);

        GUIFrameWindowSeasonalQuestFinal final = Gui.frames.seasonalQuestFinal;
        // The final window shows on its own once the season ends.
        Play.Until(() => final.IsShown);
        Assert.True(final.contentPanelRewards.gameObject.activeSelf);
        // the season's end is fetched once: a second fetch would show the window again, claiming
        Play.Frames(2);
        // The server still has no bread, because nothing has been claimed yet.
        Assert.Equal(0, account["bread"]);
        final.acceptButton.onClick.Invoke();

        // Accepting claims the rewards, and a new season follows.
        Play.Until(() => Quests.CurrentSeasonalQuest.ServerData.id != id);
        Assert.Null(Quests.GetQuest(id));
        // The final rewards give 2 bread on both sides.
        Assert.Equal(2, GameMaster.Instance.Inventory["bread"]);
        Assert.Equal(2, account["bread"]);
        // the game and the server agree on the coins
        Assert.Equal(account["soft"], GameMaster.Instance.Inventory["soft"]);
        // The client's current seasonal quest is the server's new one.
        Assert.Equal(Quests.CurrentSeasonalQuest.ServerData.id, (int)ServerQuest("seasonal_harvest")["id"]);
        Assert.False(final.IsShown);
    }

    [Fact]
    public void ContributingGoodsToTheGuildQuestCountsTowardItsTargets()
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();
        GameServer.Guild guild;
        lock (Play.Server.Lock)
        {
            // The account joins the guild, active, on the server.
            guild = Play.Server.Guilds.Values.First(g => g.Name == "Hilltop");
            account.GuildId = guild.Id;
            account.GuildStatus = "active";
        }
        // The fetch brings in the guild quest.
        Quests.FetchNewQuests();
        Play.Until(() => Quests.CurrentGuildQuest != null);
        // The panel is searched for including inactive objects, because the window is not shown
        // yet.
        GuildQuestPanel panel = Gui.frames.guildWindow.GetComponentInChildren<GuildQuestPanel>(true);
        Play.PressGuildButton();
        Play.Until(() => Gui.frames.guildWindow.IsShown);
        // Switching to the quest tab fills the panel.
        Gui.frames.guildWindow.questTab.isOn = true;
        Assert.Equal(guild.Quest["title"].ToString(), panel.QuestName.text);

        panel.ContributeButton.onClick.Invoke();
        GUIFrameWindowSelectGoods window = Gui.frames.selectItemsWindow;
        Assert.True(window.IsShown);
        // Rows without a good are skipped.
        StorageGood wheat = window.GetComponentsInChildren<StorageGood>().First(g => g.GoodData != null && g.GoodData.asset_id == "wheat");
        wheat.buttonComponent.onClick.Invoke();
        window.goodAmountSelector.PlusButton.onClick.Invoke();
        // Two pluses from 1 make 3.
        window.goodAmountSelector.PlusButton.onClick.Invoke();
        window.goodAmountSelector.acceptButton.onClick.Invoke();

        // 5 held less the 3 given leaves 2.
        Assert.Equal(2, GameMaster.Instance.Inventory["wheat"]);
        QuestControllerGuild quest = Quests.CurrentGuildQuest;
        Play.Until(() => quest.GetCompletedAmount(quest.TotalTargetRequirements[0]) == 3);
        // 3 given of a target of 40.
        Assert.Equal(3f / 40f, quest.GetCompletedPercentage(), 4);
        Assert.Equal(2, account["wheat"]);
        // The server's guild quest records the 3 wheat.
        Assert.Equal(3, (int)guild.Quest["actions"]["IS"].First(i => (string)i["r"] == "wheat")["a"]);
    }

    [Fact]
    public void AQuestShortOfOneTargetShowsItsProgressAndCannotBeClaimed()
    {
        Play.ToVillage();
        // flour 2 of 3 and wheat 5 of 2
        QuestControllerStandard quest = (QuestControllerStandard)Quest("stquest_flour");
        // The flour target lacks 1.
        Assert.Equal(1, quest.GetMissingAmount(quest.TotalTargetRequirements[0]));
        // The -3 means the wheat target is 3 over.
        Assert.Equal(-3, quest.GetMissingAmount(quest.TotalTargetRequirements[1]));

        quest.questBarItem.ButtonComponent.onClick.Invoke();

        GUIFrameWindowQuestInfoStandard window = Gui.frames.questInfoStandard;
        // With one target short, there is no accept.
        Assert.False(window.AcceptButton.gameObject.activeSelf);
        Assert.Equal("2/3", window.questPanel.Progress.text);
        Assert.False(window.questPanel.CompleteIcon.gameObject.activeSelf);
        Assert.True(window.questPanelAdditional.gameObject.activeSelf);
        // The additional panel shows progress past its target.
        Assert.Equal("5/2", window.questPanelAdditional.Progress.text);
        Assert.True(window.questPanelAdditional.CompleteIcon.gameObject.activeSelf);
        // The quest bar's foreground icon is off.
        Assert.False(quest.questBarItem.questForegroundIcon.enabled);
        // After the quest is opened, its server status becomes none.
        Play.Until(() => (string)ServerQuest("stquest_flour")["status"] == "none");
        Assert.Equal(NotificationState.none, quest.NotificationState);
    }

    [Fact]
    public void DrawingAgainAfterAPrizeCostsTheNextPrizesPrice()
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();
        Lottery.LotteryGUIFrameWindow window = OpenLottery();
        Lottery.LotteryGamePanel game = window.LotteryManager.GamePanel;
        window.LotteryManager.WelcomePanel.StartButton.ButtonComponent.onClick.Invoke();
        // The two clicks pay the start.
        window.LotteryManager.WelcomePanel.StartButton.ButtonComponent.onClick.Invoke();
        ReadyCards(5)[0].GetComponent<Button>().onClick.Invoke();
        // Once the draw-again button shows, the server has 4 entries left.
        Play.Until(() => game.DrawAgainButton.gameObject.activeSelf && account.Lottery.Count == 4, 10);
        // The price is the GIVE of the next entry in the server's list.
        int price = (int)account.Lottery[0]["actions"]["GIVE"][0]["a"];
        Assert.Equal(price.ToString(), game.DrawAgainButton.ButtonText.text);
        // Play again stays hidden while a draw again is offered.
        Assert.False(game.PlayAgainButton.gameObject.activeSelf);
        // Frames run before hard is read.
        Play.Frames(2);
        int hard = GameMaster.Instance.Inventory["hard"];

        game.DrawAgainButton.ButtonComponent.onClick.Invoke();
        // Two clicks pay the price once.
        game.DrawAgainButton.ButtonComponent.onClick.Invoke();

        Assert.Equal(hard - price, GameMaster.Instance.Inventory["hard"]);
        // The second draw deals four cards.
        ReadyCards(4)[0].GetComponent<Button>().onClick.Invoke();
        // One more draw leaves 3 entries on the server.
        Play.Until(() => account.Lottery.Count == 3, 10);
        Play.Until(() => account["hard"] == GameMaster.Instance.Inventory["hard"], 10);
    }

    [Fact]
    public void ADrawAgainRefusedForWantOfHardLeavesTheLotteryClosable()
    {
        Play.ToVillage();
        Lottery.LotteryGUIFrameWindow window = OpenLottery();
        Lottery.LotteryGamePanel game = window.LotteryManager.GamePanel;
        window.LotteryManager.WelcomePanel.StartButton.ButtonComponent.onClick.Invoke();
        window.LotteryManager.WelcomePanel.StartButton.ButtonComponent.onClick.Invoke();
        ReadyCards(5)[0].GetComponent<Button>().onClick.Invoke();
        Play.Until(() => game.DrawAgainButton.gameObject.activeSelf, 10);
        Play.Frames(2);
        // Hard is zeroed on the client only.
        GameMaster.Instance.Inventory["hard"] = 0;

        game.DrawAgainButton.ButtonComponent.onClick.Invoke();
        // The two clicks ask to pay with no hard held.
        game.DrawAgainButton.ButtonComponent.onClick.Invoke();
        // A confirmation dialog comes instead of a payment.
        Play.Until(() => Gui.frames.confirmationDialoge.IsShown);
        // Declining it closes the dialog.
        Gui.frames.confirmationDialoge.NoButton.onClick.Invoke();

        // The lottery can still be closed by its own button and by the background.
        Assert.True(game.CloseButton.interactable);
        Assert.True(Gui.backgroundCloseButton.interactable);
    }

    [Fact]
    public void ARefusedSeasonalContributionGivesTheGoodsBack()
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();
        // The square is loaded with 10 wheat held and is tapped.
        SeasonalSquareAfterRestart(account, 10).Tapped();
        GUIFrameWindowQuestInfoSeasonalContribute window = Gui.frames.questInfoSeasonalContribute;
        Play.Until(() => window.contributeSliderHandleLabel.text == "0 / 10");
        // the server no longer knows the quest
        lock (Play.Server.Lock) ServerQuest("seasonal_harvest")["id"] = 9001;

        // Accept gives the starting one wheat.
        window.goodAmountSelector.acceptButton.onClick.Invoke();

        // The client takes the wheat at once.
        Assert.Equal(9, GameMaster.Instance.Inventory["wheat"]);
        // After the refusal, the wheat comes back.
        Play.Until(() => GameMaster.Instance.Inventory["wheat"] == 10);
        Assert.Equal(10, account["wheat"]);
        Assert.Equal("0 / 10", window.contributeSliderHandleLabel.text);
        // Accept is enabled again for another try.
        Assert.True(window.goodAmountSelector.acceptButton.interactable);
    }

    [Fact]
    public void ClaimingACompletedSeasonalConstructionQuestGrantsItsRewards()
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();
        BuildingController square = SeasonalSquareAfterRestart(account, 10);
        QuestControllerSeasonal quest = Quests.CurrentSeasonalQuest;
        // the server has the building stage done
        lock (Play.Server.Lock)
        {
            // The server quest is marked complete with 10 given.
            JObject data = ServerQuest("seasonal_harvest");
            data["info"] = "complete";
            data["status"] = "completed";
            data["actions"]["IS"][0]["a"] = 10;
        }
        // The fetch brings the completion to the client.
        Quests.FetchNewQuests();
        Play.Until(() => quest.NotificationState == NotificationState.completed);

        square.Tapped();
        GUIFrameWindowQuestInfoSeasonalConstruct window = Gui.frames.questInfoSeasonalConstruct;
        Assert.True(window.IsShown);
        // A completed construction shows accept.
        Assert.True(window.acceptButton.gameObject.activeSelf);
        window.acceptButton.onClick.Invoke();

        // The 10 wheat held are given at once.
        Assert.Equal(0, GameMaster.Instance.Inventory["wheat"]);
        Play.Until(() => Quests.GetQuest(quest.ServerData.id) == null);
        // The rewards give 2 bread on both sides.
        Assert.Equal(2, GameMaster.Instance.Inventory["bread"]);
        Assert.Equal(0, account["wheat"]);
        Assert.Equal(2, account["bread"]);
        // A new seasonal quest follows the claimed one.
        Play.Until(() => Quests.CurrentSeasonalQuest.ServerData.id != quest.ServerData.id);
    }

    [Fact]
    public void ASeasonalQuestWhoseSquareIsGoneStillEnds()
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();
        // the square is taken down and the season ends
        int id = SeasonEndingAfterRestart(account, quest => account.Buildings.RemoveAll(b => b.id == 8001));

        // The final window shows even without the square.
        Play.Until(() => Gui.frames.seasonalQuestFinal.IsShown);
        Gui.frames.seasonalQuestFinal.acceptButton.onClick.Invoke();
        // Accepting ends the quest.
        Play.Until(() => Quests.GetQuest(id) == null);
    }
}
