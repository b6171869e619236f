// The start: does the engine's part for the game. It starts the game server stand-in (or uses the
// URL in GAME_SERVER_URI), builds the game's scenes when the game loads them and runs the frames.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class GameHost
{
    public static GameServer.Server Server { get; private set; }

    /// <summary>How often the game has broadcast loadingFinished since the boot.</summary>
    public static int VillagesLoaded { get; private set; }

    /// <summary>Starts the game as the program does: a fresh engine, the server, scene_Loading.</summary>
    public static void Boot(string serverUri = null)
    {
        Engine.Reset();
        Messenger.Cleanup();
        Lean.LeanTouch.Reset();
        VillagesLoaded = 0;
        if (Server != null)
        {
            Server.Dispose();
            Server = null;
        }
        if (string.IsNullOrEmpty(serverUri))
        {
            Server = GameServer.Server.Start(0);
            serverUri = Server.Url;
        }
        string uri = serverUri;
        Engine.RegisterScene("scene_Loading", () => BuildLoading(uri), Complete);
        Engine.RegisterScene("scene_Main", BuildMain, Complete);
        Engine.RegisterScene("scene_GUI", BuildGUI, Complete);
        RegisterPrefabs();
        SceneManager.LoadScene("scene_Loading");
    }

    // The prefabs of the game's asset bundle, with the components their users look up; no art.
    static void RegisterPrefabs()
    {
        int tapable = LayerMask.NameToLayer("Tapable");
        Prefab("pref_BuildingContainer", tapable, typeof(BoxCollider), typeof(UnityEngine.AI.NavMeshObstacle), typeof(ColliderHolddownHandler), typeof(BuildingController));
        Prefab("pref_VillagerMale", tapable, typeof(BoxCollider), typeof(Animator), typeof(ColliderHolddownHandler), typeof(VillagerController));
        Prefab("pref_VillagerFemale", tapable, typeof(BoxCollider), typeof(Animator), typeof(ColliderHolddownHandler), typeof(VillagerController));
        Prefab("pref_CollectablePanel", 0, typeof(CollectablePanel));
        Prefab("pref_Collectable", 0, typeof(Image), typeof(Button), typeof(Animator), typeof(Collectable));
        Prefab("pref_CollectionOrb", 0, typeof(Image), typeof(CollectionOrb));
        Prefab("pref_Flowers_01", tapable, typeof(BoxCollider), typeof(ColliderHolddownHandler), typeof(FlowerController));
        Prefab("pref_fx_flowers_pickup", 0, typeof(TMPro.TextMeshPro));
        Prefab("pref_Building_Construction_Tent", 0, typeof(Animator));
        // The quest buildings' models hold the quest anchor; a quest's own prefab holds its steps.
        PrefabTree("pref_village_square", "QUEST", "BEFORE_QUEST");
        PrefabTree("pref_seasonal_square", "QUEST", "BEFORE_QUEST");
        PrefabTree("pref_vquest_square", "step_0");
        PrefabTree("pref_seasonal_harvest", "step_0", "step_1", "step_2");
        Prefab("pref_LotteryCard", 0, typeof(Button), typeof(Animator), typeof(Lottery.CardController));
    }

    static void Prefab(string name, int layer, params Type[] components)
    {
        GameObject prefab = Engine.CreatePrefab(name);
        prefab.layer = layer;
        foreach (Type component in components)
        {
            prefab.AddComponent(component);
        }
        Engine.RegisterResource(name, prefab);
    }

    static void PrefabTree(string name, params string[] children)
    {
        GameObject prefab = Engine.CreatePrefab(name);
        foreach (string child in children)
        {
            Add(child, prefab.transform);
        }
        Engine.RegisterResource(name, prefab);
    }

    /// <summary>Presses the active, interactable button of that name, as a player's tap would.</summary>
    public static bool Press(string name)
    {
        foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>())
        {
            if (button.name == name && button.interactable)
            {
                button.onClick.Invoke();
                return true;
            }
        }
        Debug.LogWarning("No button " + name + " to press");
        return false;
    }

    // The player presses a shown button by typing its name, e.g. ConfirmButton in the terms consent window;
    // an empty line taps the screen (the tutorial's steps go on by a tap).
    public static void Main(string[] args)
    {
        ConcurrentQueue<string> typed = new ConcurrentQueue<string>();
        new Thread(() =>
        {
            string line;
            while ((line = System.Console.ReadLine()) != null)
            {
                typed.Enqueue(line.Trim());
            }
        }) { IsBackground = true }.Start();
        Boot(Environment.GetEnvironmentVariable("GAME_SERVER_URI"));
        while (true)
        {
            string name;
            while (typed.TryDequeue(out name))
            {
                if (name.Length == 0)
                    Lean.LeanTouch.RaiseFingerTap(new Lean.LeanFinger(0, Vector2.zero));
                else
                    Press(name);
            }
            Engine.Step();
            Thread.Sleep(16);
        }
    }

    static GameObject Add(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    // Gives the wired objects the parts that a scene's objects hold beside their script.
    static void Complete()
    {
        foreach (MonoBehaviour c in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            GUIController gui = c as GUIController;
            if (gui != null && gui.buttons.friendListButton.GetComponent<DrawerButtonController>() == null)
            {
                CompleteGUI(gui);
            }
            if (c is GUIFrame && c.GetComponentInChildren<CanvasGroup>(true) == null)
            {
                // The frame's content lies under its canvas group, which shows and hides it.
                Transform group = Add("CanvasGroup", c.transform, typeof(CanvasGroup)).transform;
                while (c.transform.childCount > 1)
                {
                    c.transform.GetChild(0).SetParent(group, false);
                }
            }
            GUIFrameQuestBar questBar = c as GUIFrameQuestBar;
            if (questBar != null && questBar.defaultItem.GetComponent<QuestBarItem>() == null)
            {
                // A tap on a quest shows its window.
                Button open = questBar.defaultItem.AddComponent<Button>();
                questBar.defaultItem.AddComponent<Animator>();
                open.onClick.AddListener(questBar.defaultItem.AddComponent<QuestBarItem>().DisplayQuestInfo);
                // The quest bar is part of the HUD, shown from the start.
                questBar.showAtStart = true;
            }
            GUIFrameWindowQuestInfoStandard questInfo = c as GUIFrameWindowQuestInfoStandard;
            if (questInfo != null && questInfo.questPanel == questInfo.questPanelAdditional)
            {
                // The window's own panel for the second target (the wiring found the first one for both).
                questInfo.questPanelAdditional = Add("questPanelAdditional", questInfo.GetComponentInChildren<CanvasGroup>(true).transform, typeof(QuestQuickInfoPanel)).GetComponent<QuestQuickInfoPanel>();
            }
            Lottery.LotteryGamePanel lottery = c as Lottery.LotteryGamePanel;
            if (lottery != null && lottery.pref_LotteryCard.GetComponent<Lottery.CardController>() == null)
            {
                CompleteLottery(lottery);
            }
            GUIFrameWindowDailyRewards daily = c as GUIFrameWindowDailyRewards;
            if (daily != null && daily.chests.Count == 0)
            {
                // A chest for each day of the week.
                for (int i = 0; i < 7; i++)
                {
                    daily.chests.Add(Add("Chest" + i, daily.GetComponentInChildren<CanvasGroup>(true).transform, typeof(ImageTextItem)).GetComponent<ImageTextItem>());
                }
            }
            GUIFrameWindowConsent consent = c as GUIFrameWindowConsent;
            if (consent != null && consent.AcceptButton.transform.parent != consent.ButtonGroup.transform)
            {
                // The yes and no answers lie in the button group, which the terms step hides.
                consent.AcceptButton.transform.SetParent(consent.ButtonGroup.transform, false);
                consent.RejectButton.transform.SetParent(consent.ButtonGroup.transform, false);
            }
            GUIFrameDrawerOfflineNotification offline = c as GUIFrameDrawerOfflineNotification;
            if (offline != null)
            {
                // The detail line's name is its localisation key.
                offline.DetailDescription.name = "#gui.offline_detail";
            }
            AudioManager audio = c as AudioManager;
            if (audio != null && audio.Music.clip == null)
            {
                // The theme music: a blank placeholder clip.
                audio.Music.clip = new AudioClip { name = "snd_theme", length = 180f };
            }
            if (c is ProgressBar && c.GetComponentInParent<Slider>() == null)
            {
                c.gameObject.AddComponent<Slider>();
            }
            if (c is AdditionalConfirmButton && c.GetComponent<Button>() == null)
            {
                c.gameObject.AddComponent<Button>();
                c.gameObject.AddComponent<Animator>();
            }
            if (c is UpgradeButton && c.GetComponentInChildren<Button>(true) == null)
            {
                Add("Button", c.transform, typeof(Button));
            }
            if (c is BuildingUpgradeDescription && c.GetComponentsInChildren<Text>(true).Length < 2)
            {
                Add("LevelText", c.transform, typeof(Text));
                Add("CostText", c.transform, typeof(Text));
            }
            PlayerContextPanel playerPanel = c as PlayerContextPanel;
            if (playerPanel != null && playerPanel.PromoteButton.GetComponentInChildren<Text>(true) == null)
            {
                Add("Text", playerPanel.PromoteButton.transform, typeof(Text));
            }
            GUIFrameWindowGuild guild = c as GUIFrameWindowGuild;
            if (guild != null && guild.homeTab.animator == null)
            {
                CompleteGuildWindow(guild);
            }
            GUIFrameWindowLeaderboard leaderboard = c as GUIFrameWindowLeaderboard;
            if (leaderboard != null && leaderboard.SortCoinsButton.animator == null)
            {
                // The sorts share one group, as one of them is on at a time.
                ToggleGroup sorting = leaderboard.SortCoinsButton.transform.parent.gameObject.AddComponent<ToggleGroup>();
                foreach (Toggle sort in new[] { leaderboard.SortCoinsButton, leaderboard.SortXPButton, leaderboard.SortAchievementButton })
                {
                    sort.gameObject.AddComponent<Animator>();
                    sort.group = sorting;
                }
            }
            Console console = c as Console;
            if (console != null && console.itemDummy.GetComponent<ConsoleItem>() == null)
            {
                console.itemDummy.AddComponent<ConsoleItem>();
            }
            CreditsAutoScroller credits = c as CreditsAutoScroller;
            if (credits != null && credits.autoScrollAccelleration.length == 0)
            {
                credits.autoScrollAccelleration = AnimationCurve.Linear(0, 0.5f, 10, 2);
            }
            AdStarterDisplay adStarter = c as AdStarterDisplay;
            if (adStarter != null && adStarter.adTimerPanel.GetComponentInChildren<Text>(true) == null)
            {
                Add("TimerValue", adStarter.adTimerPanel, typeof(Text));
            }
            LevelManager levels = c as LevelManager;
            if (levels != null && levels.XPBar != null && levels.XPBar.transform.parent == levels.transform)
            {
                // The XP panel lives in scene_GUI and registers itself; the loading scene holds none.
                UnityEngine.Object.DestroyImmediate(levels.XPBar.gameObject);
                levels.XPBar = null;
            }
            GUIFrameWindowSelectGoods selectGoods = c as GUIFrameWindowSelectGoods;
            if (selectGoods != null && selectGoods.goodAmountSelector.GetComponentInParent<GUIFrameWindowSelectGoods>() != selectGoods)
            {
                // Its own amount selector, not the one of another window found in the scene.
                selectGoods.goodAmountSelector = Add("GoodAmountSelector", selectGoods.GetComponentInChildren<CanvasGroup>(true).transform, typeof(GoodAmountSelector)).GetComponent<GoodAmountSelector>();
            }
            GUIFrameWindowBuildingProduction production = c as GUIFrameWindowBuildingProduction;
            if (production != null)
            {
                CompleteProductionWindow(production);
            }
            GUIFrameDrawerBuildMenu buildMenu = c as GUIFrameDrawerBuildMenu;
            if (buildMenu != null && buildMenu.toggleGroup.GetComponentInChildren<Toggle>(true) == null)
            {
                CompleteBuildMenu(buildMenu);
            }
            if (c is BuildMenuItemButton && c.GetComponent<GUIHoldDownHandler>() == null)
            {
                c.gameObject.AddComponent<GUIHoldDownHandler>();
            }
            if ((c is GUIFrameWindowTownhall || c is GUIFrameWindowResidence || c is GUIFrameWindowStorage) && c.GetComponentInChildren<UpgradeButton>(true) == null)
            {
                // The special buildings' windows hold their upgrade button among their content.
                Transform upgrade = Add("UpgradeButton", c.GetComponentInChildren<CanvasGroup>(true).transform, typeof(UpgradeButton)).transform;
                Add("Button", upgrade, typeof(Button));
            }
            if (c is GUIFrameDrawerConstruction && c.GetComponentInChildren<AdditionalConfirmButton>(true) == null)
            {
                ConfirmButton("BoostButton", c.GetComponentInChildren<CanvasGroup>(true).transform);
            }
        }
    }

    // The build menu's category tabs (the first is production), and the HUD button that opens it.
    static void CompleteBuildMenu(GUIFrameDrawerBuildMenu menu)
    {
        // The tabs stay active beside the drawer's content, as the menu looks them up after it has hidden.
        menu.toggleGroup.transform.SetParent(menu.transform, false);
        foreach (GlobalNames.Buildings.Category category in new[] { GlobalNames.Buildings.Category.production_buildings, GlobalNames.Buildings.Category.event_buildings, GlobalNames.Buildings.Category.special_buildings, GlobalNames.Buildings.Category.deco_buildings })
        {
            GameObject tab = Add("Tab_" + category, menu.toggleGroup.transform, typeof(Toggle), typeof(Animator), typeof(BuildMenuCategoryTab));
            tab.GetComponent<Toggle>().group = menu.toggleGroup;
            tab.GetComponent<BuildMenuCategoryTab>().category = category;
        }
        Button open = menu.GetComponentInParent<GUIController>().buttons.buildMenuButton;
        open.gameObject.AddComponent<DrawerButtonController>().targetDrawer = menu;
    }

    // The GUI's openers: a tap beside the open frame closes it; the friends drawer's button; HUD buttons for the
    // settings and the lottery; the credits in the settings; the leaderboard and achievements in the town hall.
    // (The GUI comes before its frames, whose content then moves under their canvas groups.)
    static void CompleteGUI(GUIController gui)
    {
        gui.backgroundCloseButton.onClick.AddListener(gui.HideCurrentFrame);
        gui.buttons.friendListButton.gameObject.AddComponent<DrawerButtonController>().targetDrawer = gui.frames.friendsMenu;
        Opener("SettingsButton", gui.frames.ownGUI, gui.frames.settings.Show);
        Opener("LotteryButton", gui.frames.ownGUI, UnityEngine.Object.FindObjectOfType<Lottery.LotteryGUIFrameWindow>().Show);
        Opener("CreditsButton", gui.frames.settings.transform, UnityEngine.Object.FindObjectOfType<GUIFrameWindowCredits>().Show);
        Opener("LeaderboardButton", gui.frames.townhallWindow.transform, UnityEngine.Object.FindObjectOfType<GUIFrameWindowLeaderboard>().Show);
        Opener("AchievementsButton", gui.frames.townhallWindow.transform, gui.frames.achievementsWindow.Show);
        BuildTutorialChapter(gui);
    }

    // The tutorial's chapter: at level 2 the mayor welcomes the player and tells of production, a tap after each
    // line; then the dialogue closes and the player opens the build menu.
    static void BuildTutorialChapter(GUIController gui)
    {
        Transform chapter = Add("Chapter Level 2", gui.Tutorial.transform, typeof(TutorialChapterLevel)).transform;
        chapter.GetComponent<TutorialChapterLevel>().StartOnLevel = 2;
        foreach (Type step in new[] { typeof(TutorialStepCurrentMayorDialoge), typeof(TutorialStepTap), typeof(TutorialStepNextMayorDialoge), typeof(TutorialStepTap), typeof(TutorialStepNextMayorChapter), typeof(TutorialStepTap) })
        {
            Add(step.Name, chapter, step);
        }
        TutorialStepToggleFrame close = Add("Close Mayor Dialogue", chapter, typeof(TutorialStepToggleFrame)).GetComponent<TutorialStepToggleFrame>();
        close.frame = gui.frames.tutorialDialoge;
        close.show = false;
        Add("Press Build Menu", chapter, typeof(TutorialStepSelectButton)).GetComponent<TutorialStepSelectButton>().button = gui.buttons.buildMenuButton;
    }

    static void Opener(string name, Transform parent, UnityEngine.Events.UnityAction show)
    {
        Add(name, parent, typeof(Button)).GetComponent<Button>().onClick.AddListener(show);
    }

    // The guild window's tabs (one group, animators), the trade tab showing its page, its requested-goods row template.
    static void CompleteGuildWindow(GUIFrameWindowGuild guild)
    {
        foreach (Toggle tab in new[] { guild.homeTab, guild.tradeTab, guild.leaderboardTab, guild.questTab })
        {
            tab.gameObject.AddComponent<Animator>();
            tab.group = guild.tabsGroup;
        }
        GuildTradePanel trade = guild.GetComponentInChildren<GuildTradePanel>(true);
        guild.tradeTab.onValueChanged.AddListener(on =>
        {
            if (on)
                trade.Show();
            else
                trade.Hide();
        });
        if (trade.DummyRequested.GetComponent<Button>() == null)
        {
            trade.DummyRequested.gameObject.AddComponent<Button>();
        }
    }

    // The lottery's own buttons and good template, its card prefab and a card slot for each prize the server deals.
    static void CompleteLottery(Lottery.LotteryGamePanel lottery)
    {
        Lottery.LotteryWelcomePanel welcome = lottery.GetComponentInParent<Lottery.LotteryManager>().WelcomePanel;
        welcome.StartButton = ConfirmButton("StartButton", welcome.transform);
        lottery.DrawAgainButton = ConfirmButton("DrawAgainButton", lottery.transform);
        lottery.PlayAgainButton = ConfirmButton("PlayAgainButton", lottery.transform);
        lottery.DummyGood = Add("DummyGood", lottery.GoodParent, typeof(StorageGood)).GetComponent<StorageGood>();
        UnityEngine.Object.DestroyImmediate(lottery.pref_LotteryCard);
        lottery.pref_LotteryCard = Resources.Load<GameObject>("pref_LotteryCard");
        FieldInfo field = typeof(Lottery.LotteryGamePanel).GetField("SlotTransforms", BindingFlags.NonPublic | BindingFlags.Instance);
        List<Transform> slots = (List<Transform>)field.GetValue(lottery);
        for (int i = 0; i < 6; i++)
        {
            slots.Add(Add("Slot" + i, lottery.transform).transform);
        }
    }

    static AdditionalConfirmButton ConfirmButton(string name, Transform parent)
    {
        return Add(name, parent, typeof(Button), typeof(Animator), typeof(AdditionalConfirmButton)).GetComponent<AdditionalConfirmButton>();
    }

    // The production window's three slots, its good button template (dragger, hold-down handler) and its scroll curve.
    static void CompleteProductionWindow(GUIFrameWindowBuildingProduction window)
    {
        if (window.ProductionSlots.Length == 0)
        {
            Transform slots = Add("ProductionSlots", window.GetComponentInChildren<CanvasGroup>(true).transform, typeof(Image)).transform;
            window.ProductionSlots = new ProductionSlot[3];
            for (int i = 0; i < window.ProductionSlots.Length; i++)
            {
                window.ProductionSlots[i] = Add("ProductionSlot" + i, slots, typeof(ProductionSlot)).GetComponent<ProductionSlot>();
            }
        }
        GameObject good = window.DummyProductionButton.gameObject;
        if (good.GetComponentInChildren<ProductionGoodDragger>(true) == null)
        {
            good.AddComponent<Button>();
            good.AddComponent<StorageGood>();
            good.AddComponent<GUIHoldDownHandler>();
            // A dragged good goes to the front of the window's content.
            Add("Dragger", good.transform, typeof(Image), typeof(ProductionGoodDragger)).GetComponent<ProductionGoodDragger>().ForegroundAnchor = window.GetComponentInChildren<CanvasGroup>(true).transform;
        }
        // The mayor slot lies below the production slots, so a good dropped on either is told apart.
        window.MayorSlot.transform.localPosition = new Vector3(0, -200, 0);
        if (window.MayorSlot.BoostProductionButton == window.BoostProductionButton)
        {
            // The mayor slot's own boost button, not the window's found in the scene.
            window.MayorSlot.BoostProductionButton = ConfirmButton("BoostProductionButton", window.MayorSlot.transform);
        }
        if (window.autoScroll.autoScrollCurve.length == 0)
        {
            window.autoScroll.autoScrollCurve = AnimationCurve.Linear(0, 1, 2, 0);
        }
    }

    // A root GameMaster with its child managers, added first (it runs first in the script order).
    static void BuildLoading(string serverUri)
    {
        Transform master = Add("GameMaster", null, typeof(GameMaster)).transform;
        ServerEnvironmentData production = ScriptableObject.CreateInstance<ServerEnvironmentData>();
        production.title = "Production";
        production.serverURI = serverUri;
        production.firebaseShareURI = "https://example.com/village/invite";
        Add("ServerController", master, typeof(ServerController)).GetComponent<ServerController>().serverEnvironmentProduction = production;
        Add("LevelManager", master, typeof(LevelManager));
        Add("GameStateManager", master, typeof(GameStateManager));
        Add("SceneLoadingManager", master, typeof(SceneLoadingManager));
        Add("GTAssetBundleManager", master, typeof(GTAssetBundleManager));
        Add("QuestManager", master, typeof(QuestManager));
        Add("FacebookSDK", master, typeof(FacebookSDK));
        Add("LocaManager", master, typeof(LocaManager));
        Add("AdsManager", master, typeof(AdsManager));
        Add("PushNotificationManager", master, typeof(PushNotificationManager));
        Add("TimeManager", master, typeof(TimeManager));
        Add("AnalyticsManager", master, typeof(CyviVel.AnalyticsManager));
        Add("LoadingScreenGUI", null, typeof(LoadingScreenGUI));
        Add("Splash", null, typeof(SplashController));
        Add("Console", null, typeof(Console));
    }

    static void BuildMain()
    {
        Messenger.AddListener("loadingFinished", () =>
        {
            VillagesLoaded++;
            Debug.Log("Loading finished: the village is loaded");
        });
        // The village camera looks down on the grid's centre at 45 degrees.
        GameObject camera = Add("CameraController", null, typeof(Camera), typeof(CameraController));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 20, -20);
        camera.transform.rotation = Quaternion.Euler(45, 0, 0);
        camera.GetComponent<CameraController>().cam = camera.GetComponent<Camera>();
        Add("ConstructionManager", null, typeof(ConstructionManager));
        Add("GridController", null, typeof(GridController));
        Add("BuildingManager", null, typeof(BuildingManager));
        Add("VillagerManager", null, typeof(VillagerManager));
        Add("InputManager", null, typeof(InputManager));
        Add("FlowerManager", null, typeof(FlowerManager));
        Add("DecalsManager", null, typeof(DecalsManager));
        Add("AudioManager", null, typeof(AudioManager));
        // Two ground decals: one where the start village's farm stands, one on open ground.
        foreach (Vector3 position in new[] { new Vector3(-1, 0, 5), new Vector3(0, 0, 10) })
        {
            GameObject decal = Add("Decal", null, typeof(MeshRenderer), typeof(BoxCollider), typeof(DecalController));
            decal.layer = LayerMask.NameToLayer("Decal");
            decal.transform.position = position;
        }
    }

    // GUIController with its Canvas and CanvasGroup; its frames are found or made by the wiring.
    static void BuildGUI()
    {
        Transform gui = Add("GUI", null, typeof(Canvas), typeof(CanvasGroup), typeof(GUIController)).transform;
        Transform tutorial = Add("Tutorial", gui, typeof(TutorialController)).transform;
        // The mayor's dialogue chapters, whose lines are the tutorial category's mayor_<chapter>_<n> keys.
        MayorController mayor = Add("MayorController", tutorial, typeof(MayorController)).GetComponent<MayorController>();
        mayor.ChapterBaseKeys = new[] { "welcome", "production" };
        tutorial.GetComponent<TutorialController>().MayorController = mayor;
        // The lottery window, which the game opens from the inspector: its manager, beside it, holds the welcome and game tabs.
        Add("LotteryWindow", gui, typeof(Lottery.LotteryGUIFrameWindow), typeof(Lottery.LotteryManager));
        // The HUD: the stats panel and the XP panel with its bar (which registers with the LevelManager).
        Transform hud = Add("HUD", gui, typeof(GUIStatsPanel)).transform;
        GUIXPPanel xpPanel = Add("XPPanel", hud, typeof(GUIXPPanel)).GetComponent<GUIXPPanel>();
        xpPanel.XPBar = Add("XPBar", xpPanel.transform, typeof(Slider), typeof(ProgressBar)).GetComponent<ProgressBar>();
        // The guild window with its tab pages, and the leaderboard window that a button opens.
        Transform guild = Add("GuildWindow", gui, typeof(GUIFrameWindowGuild)).transform;
        Add("HomePanel", guild, typeof(GuildHomePanel));
        Add("TradePanel", guild, typeof(GuildTradePanel));
        Add("LeaderboardPanel", guild, typeof(GuildLeaderboardPanel));
        Add("QuestPanel", guild, typeof(GuildQuestPanel));
        Add("LeaderboardWindow", gui, typeof(GUIFrameWindowLeaderboard));
        // The guild members and friends drawers, each with its own player context panel.
        GUIFrameDrawerGuildMembers members = Add("GuildMembersDrawer", gui, typeof(GUIFrameDrawerGuildMembers)).GetComponent<GUIFrameDrawerGuildMembers>();
        members.MemberInfo = Add("MemberInfo", members.transform, typeof(PlayerContextPanel)).GetComponent<PlayerContextPanel>();
        GUIFrameDrawerFriendsMenu friends = Add("FriendsMenu", gui, typeof(GUIFrameDrawerFriendsMenu)).GetComponent<GUIFrameDrawerFriendsMenu>();
        friends.PlayerInfo = Add("PlayerInfo", friends.transform, typeof(PlayerContextPanel)).GetComponent<PlayerContextPanel>();
        Add("ShopManager", null, typeof(ShopManager));
        // The settings window with its version label and its support mail and website buttons; the credits; the back key.
        Transform settings = Add("Settings", gui, typeof(GUIFrameWindowSettings)).transform;
        Add("VersionLabel", settings, typeof(VersionNumberUUID));
        OpenUrlButtonController mail = Add("SupportMailButton", settings, typeof(Button), typeof(OpenUrlButtonController)).GetComponent<OpenUrlButtonController>();
        mail.urlLocaEntry = "#gui.settings_support_mail";
        mail.Subject = "#gui.settings_support_subject";
        mail.Body = "#gui.settings_support_body";
        Add("WebsiteButton", settings, typeof(Button), typeof(OpenUrlButtonController)).GetComponent<OpenUrlButtonController>().urlLocaEntry = "#gui.settings_website_url";
        Add("Credits", gui, typeof(GUIFrameWindowCredits));
        Add("AndroidNavQuickfix", null, typeof(AndroidNavQuickfix));
    }
}
