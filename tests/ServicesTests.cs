using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ServicesTests
{
    /// <summary>
    /// The singleton is read on every access rather than cached, so each use sees the instance that
    /// is current at that moment.
    /// </summary>
    static GUIController Gui { get { return Singleton<GUIController>.Instance; } }

    [Fact]
    public void AcceptedPushConsentRegistersThePushIds()
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();
        // The push id arrives after the consent is answered, so the flags are only checked once it
        // is set.
        Play.Until(() => account.PushPlayerId != null);
        Assert.True(account.PushEnabled);
        Assert.True(GameMaster.Instance.PushNotificationManager.PushEnabled);
        // The stored flag is what lets a later start skip the consent window.
        Assert.Equal(1, PlayerPrefs.GetInt("pushConsentAsked"));
    }

    [Fact]
    public void PushConsentIsAskedOnce()
    {
        Play.ToVillage();
        // PlayerPrefs survive the restart, so the second start reads the consent flag stored by
        // the first.
        Singleton<SceneLoadingManager>.Instance.RestartGame();
        // No button is pressed: the second start must not wait for an answer.
        Play.Until(() => GameHost.VillagesLoaded == 2, 30);
        Assert.False(Play.State.consentWindow.IsShown);
        // Push stays enabled from the consent accepted on the first start.
        Assert.True(Play.Account().PushEnabled);
    }

    [Fact]
    public void RejectedPushConsentRegistersNothing()
    {
        // Boot stops before the village, so this test answers the terms and the push consent
        // itself, choosing the reject button.
        Play.Boot();
        Play.ConfirmTerms();
        Play.AnswerPush("RejectButton");
        Play.Until(() => GameHost.VillagesLoaded == 1, 30);
        // Letting a few more frames run gives a late registration the chance to show up before
        // nothing is asserted.
        Play.Frames(0.3);
        Assert.False(Play.Account().PushEnabled);
        Assert.Null(Play.Account().PushPlayerId);
        Assert.Equal(1, PlayerPrefs.GetInt("pushConsentAsked"));
    }

    [Fact]
    public void SettingsSwitchPushMusicAndSoundOff()
    {
        Play.ToVillage();
        GUIFrameWindowSettings settings = Gui.frames.settings;
        Assert.True(GameHost.Press("SettingsButton"));
        // Push starts switched on here because ToVillage accepted the consent.
        Assert.True(settings.pushEnabled.isOn);

        // OnPointerClick with null event data flips each toggle just as a tap would. All three are
        // flipped before any waiting.
        settings.pushEnabled.OnPointerClick(null);
        settings.musicEnabled.OnPointerClick(null);
        settings.soundEnabled.OnPointerClick(null);
        // The account's push flag changes only once the server gets the update, so the test waits
        // for it. The extra frames let the client-side flags settle.
        Play.Until(() => !Play.Account().PushEnabled);
        Play.Frames(0.3);
        Assert.False(Play.Account().PushEnabled);
        Assert.False(GameMaster.Instance.PushNotificationManager.PushEnabled);
        Assert.False(GameMaster.Instance.AudioManager.MusicEnabled);
        Assert.False(GameMaster.Instance.AudioManager.SoundEnabled);
    }

    [Fact]
    public void LanguageSwitchReloadsTheTexts()
    {
        Play.ToVillage();
        GUIFrameWindowSettings settings = Gui.frames.settings;
        Assert.True(GameHost.Press("SettingsButton"));
        // the languages the server holds, each with its own texts
        Assert.Equal(new[] { "en_GB", "de_DE" }, GameMaster.Instance.LocaManager.LanguageKeys);
        // The culture is saved and restored in finally, so whatever the language switch does to
        // the thread culture does not carry into other tests.
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        try
        {
            // Setting the dropdown value picks a language as a user would. The index comes from
            // LanguageKeys, which relies on the dropdown listing languages in that order.
            settings.languageDropdown.value = GameMaster.Instance.LocaManager.LanguageKeys.IndexOf("de_DE");
            Play.Until(() => GameMaster.Instance.LocaManager.CurrentLanguage == "de_DE");
            // A German text from the server's de_DE set shows the texts were reloaded, not just
            // the language key changed.
            Assert.Equal("Bitte fülle jedes Feld aus.", GameMaster.Instance.LocaManager.GetLocalisedString("gui", "empty_fail"));
            Assert.Equal("Deutsch", settings.languageDropdown.captionText.text);
            Assert.Equal("de_DE", PlayerPrefs.GetString("language"));
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void LogoutRestartsTheGame()
    {
        Play.ToVillage();
        // The account count must be unchanged after the restart, showing that logging out and
        // starting again does not create a new server account.
        int accounts = Play.Server.Accounts.Count;
        // Logged in by e-mail, so the settings offer the logout.
        GameMaster.Instance.UserConfig.ServerData.email = "mayor@example.com";
        Assert.True(GameHost.Press("SettingsButton"));
        Assert.True(GameHost.Press("logoutButton"));
        // The token is cleared as soon as the button is pressed, before the restart begins.
        Assert.Equal("", PlayerPrefs.GetString("auth_token"));
        Play.Until(() => GameHost.VillagesLoaded == 2, 30);
        Assert.Equal(accounts, Play.Server.Accounts.Count);
        // After the restart the stored token again belongs to the account Play reports as current.
        Assert.Equal(Play.Account().Token, PlayerPrefs.GetString("auth_token"));
    }

    [Fact]
    public void GuestClaimsTheAccountByEmail()
    {
        Play.ToVillage();
        Assert.True(GameHost.Press("SettingsButton"));
        Assert.True(GameHost.Press("loginButton"));
        GUIFrameWindowLogin login = Gui.frames.loginWindow;
        Assert.True(login.IsShown);
        login.MailInput.text = "mayor@example.com";
        login.PasswordInput.text = "secret";
        // Accepting the login window with a guest's session claims the guest account. The game
        // restarts once, so the test waits for the second village load.
        Assert.True(GameHost.Press("AcceptButton"));
        Play.Until(() => GameHost.VillagesLoaded == 2, 30);

        Assert.Equal("mayor@example.com", Play.Account().Email);
        Assert.Equal("secret", Play.Account().Password);
        Assert.Equal("mayor@example.com", PlayerPrefs.GetString("mail"));
        Assert.Equal(UserConfig.LoginTypes.EMail, GameMaster.Instance.UserConfig.LoginType);
    }

    [Fact]
    public void EmailLoginOnTheLoginWindowLoadsThatAccount()
    {
        Play.Boot();
        // The account is created under another device, and the stored token is set to one that
        // matches no account. Together these bring up the login window, since the client holds no
        // valid session for this account.
        GameServer.Account account = Play.Server.NewAccount("other-device");
        account.Email = "mayor@example.com";
        account.Password = "secret";
        PlayerPrefs.SetString("termsConsent", "true");
        PlayerPrefs.SetString("auth_token", "unknown");
        // The GameMaster check comes first because Boot returns before the game object exists.
        Play.Until(() => GameMaster.Instance != null && Play.State.loginWindow.IsShown);

        Play.State.loginWindow.MailInput.text = "mayor@example.com";
        Play.State.loginWindow.PasswordInput.text = "wrong";
        Assert.True(GameHost.Press("AcceptButton"));
        // A wrong password leaves the window open showing the server's localised error and leaves
        // no token stored.
        Play.Until(() => Play.State.loginWindow.errorText.text == (string)Play.Server.Localisation["errors"]["invalid_credentials"]);
        Assert.True(Play.State.loginWindow.IsShown);
        Assert.Equal("", PlayerPrefs.GetString("auth_token"));

        Play.State.loginWindow.PasswordInput.text = "secret";
        Assert.True(GameHost.Press("AcceptButton"));
        // A fresh start has not answered the push consent yet, so its window follows the login and
        // is accepted here.
        Play.AnswerPush("AcceptButton");
        Play.Until(() => GameHost.VillagesLoaded == 1, 30);
        Assert.Equal(account.Token, PlayerPrefs.GetString("auth_token"));
        // The loaded user config has to belong to the account created for the other device.
        Assert.Equal(account.Id, GameMaster.Instance.UserConfig.ServerData.account_id);
    }

    [Fact]
    public void UnpaidPurchaseGrantsNothing()
    {
        Play.ToVillage();
        int hard = Play.Account().Inventory["hard"];
        Gui.frames.shopWindow.ShowShop(false);
        // The shop has to list both products before its first buy button can be pressed.
        Play.Until(() => Gui.frames.shopWindow.ProductsContent.childCount == 2);
        Assert.True(GameHost.Press("buttonComponent"));
        // Without TestPaysPurchases the store does not pay. The half-second wait gives any grant
        // time to arrive, then server, client and the still-open shop all show nothing happened.
        Play.Frames(0.5);
        Assert.Equal(hard, Play.Account().Inventory["hard"]);
        Assert.Equal(hard, GameMaster.Instance.Inventory["hard"]);
        Assert.True(Gui.frames.shopWindow.IsShown);
    }

    [Fact]
    public void CheatsStayShutInProduction()
    {
        Play.ToVillage();
        // In production the cheat window is never created, so there is no god mode button and
        // Press reports false.
        Assert.False(GameMaster.Instance.ServerController.CheckAllowCheats());
        Assert.True(Gui.frames.cheatWindow == null);
        Assert.False(GameHost.Press("godModeButton"));
        Assert.False(Play.Account().FastMode);
    }

    [Fact]
    public void FacebookLoginClaimsTheGuestAccount()
    {
        Play.ToVillage();
        try
        {
            // The login window is opened twice; the game restarts once.
            Assert.True(GameHost.Press("SettingsButton"));
            Assert.True(GameHost.Press("loginButton"));
            Assert.True(GameHost.Press("closeButton"));
            Assert.True(GameHost.Press("SettingsButton"));
            Assert.True(GameHost.Press("loginButton"));
            // The list is cleared just before the login press, so Single counts only the event
            // this login reports.
            com.adjust.sdk.Adjust.TrackedEvents.Clear();
            Assert.True(GameHost.Press("loginWithFB"));
            Play.Until(() => GameHost.VillagesLoaded == 2, 30);
            Assert.Single(com.adjust.sdk.Adjust.TrackedEvents, e => e.eventToken == "ADJUST_EVENT_TOKEN_USER_LOGIN");
            Assert.Equal(Facebook.Unity.AccessToken.CurrentAccessToken.UserId, Play.Account().FacebookId);
            Assert.Equal(UserConfig.LoginTypes.Facebook, GameMaster.Instance.UserConfig.LoginType);
        }
        finally
        {
            // Logging out in finally keeps the SDK's static access token from reaching later
            // tests.
            Facebook.Unity.FB.LogOut();
        }
    }

    [Fact]
    public void FacebookLoginOnTheLoginWindowLoadsTheFacebookAccount()
    {
        Play.Boot();
        PlayerPrefs.SetString("termsConsent", "true");
        PlayerPrefs.SetString("auth_token", "unknown");
        Play.Until(() => GameMaster.Instance != null && Play.State.loginWindow.IsShown);
        try
        {
            // Logging in with Facebook from the start-up login window loads that Facebook account.
            // The push consent then follows as on any fresh start.
            Assert.True(GameHost.Press("loginWithFB"));
            Play.AnswerPush("AcceptButton");
            Play.Until(() => GameHost.VillagesLoaded == 1, 30);
            GameServer.Account account = Play.Account();
            Assert.Equal(Facebook.Unity.AccessToken.CurrentAccessToken.UserId, account.FacebookId);
            Assert.Equal(account.Token, PlayerPrefs.GetString("auth_token"));
        }
        finally
        {
            Facebook.Unity.FB.LogOut();
        }
    }

    [Fact]
    public void OfflineNoticeShowsAndTheRefreshButtonResyncs()
    {
        Play.ToVillage();
        GUIFrameDrawerOfflineNotification drawer = Gui.frames.offlineNotificationDrawer;
        // With the server unavailable, the resync request fails and brings up the offline drawer
        // with the 503 text.
        Play.Server.Unavailable = true;
        GameMaster.Instance.Inventory.ResyncWithServer();
        Play.Until(() => drawer.IsShown);
        Assert.Equal("The server could not be reached (503 Service Unavailable).", drawer.DetailDescription.text);

        Play.Server.Unavailable = false;
        lock (Play.Server.Lock) Play.Account().Inventory["soft"] += 100;
        Assert.True(GameHost.Press("RefreshButton"));
        Play.Until(() => !drawer.IsShown);
        // The refresh has to pull the 100 soft currency that was added on the server while the
        // client was offline.
        Play.Until(() => GameMaster.Instance.Inventory["soft"] == Play.Account().Inventory["soft"]);
    }

    [Fact]
    public void ServerBackDuringLoadingRestartsTheGame()
    {
        Play.Boot();
        // The server goes down right after boot, so the first requests fail, the offline window
        // shows and no texts get loaded.
        Play.Server.Unavailable = true;
        Play.Until(() => GameMaster.Instance != null && Play.State.offlineNotificationWindow.IsShown);
        Assert.False(GameMaster.Instance.LocaManager.IsLocaLoaded);

        Play.Server.Unavailable = false;
        // Once the server is back the game starts over, so terms and consent are answered again
        // before the single village load.
        Play.ConfirmTerms();
        Play.AnswerPush("AcceptButton");
        Play.Until(() => GameHost.VillagesLoaded == 1, 30);
        Assert.NotNull(Play.Account());
    }

    [Fact]
    public void ResumeLoadsTheProcessesAgain()
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();
        GameServer.Building farm = account.Buildings.First(b => b.asset_id == "farm");
        BuildingController farmController = GameMaster.Instance.BuildingManager.GetBuilding(farm.id);
        int queued = farmController.ProductionQueue.Count;
        // The process exists only on the server, with an id of its own and an end time still in
        // the future, so only a reload can bring it into the farm's queue.
        lock (Play.Server.Lock) account.Processes.Add(new GameServer.Process { id = 99999, placed_object_id = farm.id, slot_id = 1, asset_id = "wheat", production_ending_at = DateTime.UtcNow.AddMinutes(5) });

        // Losing and regaining focus counts as a resume, which makes the client load the processes
        // again. The queue grows by exactly one.
        Engine.ApplicationFocus(false);
        Engine.ApplicationFocus(true);
        Play.Until(() => farmController.ProductionQueue.Count == queued + 1);
    }

    [Fact]
    public void RewardedVideoGrantsTheAdReward()
    {
        Play.ToVillage();
        int hard = Play.Account().Inventory["hard"];
        // The cooldown is shortened so the button becomes usable again within the final wait.
        Play.Server.AdCooldown = TimeSpan.FromSeconds(2);
        Gui.frames.shopWindow.ShowShop(false);
        Button adButton = Gui.frames.shopWindow.AdStarter.adButton;
        Play.Until(() => adButton.interactable);
        Assert.True(GameHost.Press("adButton"));
        // The reward lands on the server first and then in the client inventory, so the test waits
        // for each in turn.
        Play.Until(() => Play.Account().Inventory["hard"] == hard + 2);
        Play.Until(() => GameMaster.Instance.Inventory["hard"] == hard + 2);
        Play.Frames(0.3);
        Assert.False(adButton.interactable);
        // The next video is offered once the server's cooldown has passed.
        Play.Until(() => adButton.interactable, 10);
    }

    [Fact]
    public void PaidPurchaseGrantsTheServersAnswerAndIsReported()
    {
        Play.ToVillage();
        int hard = Play.Account().Inventory["hard"];
        com.adjust.sdk.Adjust.TrackedEvents.Clear();
        UnityEngine.Analytics.AnalyticsEvent.Sent.Clear();
        // The static flag makes the store pay. It is reset in finally so other purchase tests see
        // unpaid buys.
        StandardPurchasingModule.TestPaysPurchases = true;
        try
        {
            Gui.frames.shopWindow.ShowShop(false);
            Play.Until(() => Gui.frames.shopWindow.ProductsContent.childCount == 2);
            Assert.True(GameHost.Press("buttonComponent"));
            // The client is granted what the server answers, here 50 hard currency for the first
            // product.
            Play.Until(() => GameMaster.Instance.Inventory["hard"] == hard + 50);
        }
        finally
        {
            StandardPurchasingModule.TestPaysPurchases = false;
        }
        Assert.Equal(hard + 50, Play.Account().Inventory["hard"]);
        Assert.False(Gui.frames.shopWindow.IsShown);
        Assert.Contains(com.adjust.sdk.Adjust.TrackedEvents, e => e.eventToken == "ADJUST_EVENT_TOKEN_PURCHASE");
        // The analytics event has to name the product bought and its currency type.
        Assert.Contains(UnityEngine.Analytics.AnalyticsEvent.Sent, e => e.name == "iap_transaction" && (string)e.data["item_id"] == "hard_pack_small" && (string)e.data["item_type"] == "hard");
    }

    [Fact]
    public void TheMayorsChapterRunsOnLevelUpAndEndsAtTheBuildMenu()
    {
        Play.ToVillage();
        // The chapter is found while still in the scene, so the reference can later show that it
        // has been destroyed.
        TutorialChapterLevel chapter = UnityEngine.Object.FindObjectOfType<TutorialChapterLevel>();
        Assert.Equal(2, chapter.StartOnLevel);
        GUIFrameWindowTutorial dialog = Gui.frames.tutorialDialoge;
        Newtonsoft.Json.Linq.JToken lines = Play.Server.Localisation["tutorial"];

        // Setting 50 xp on the server and resyncing raises the client to level 2, the chapter's
        // start level.
        lock (Play.Server.Lock) Play.Account().Inventory["xp"] = 50;
        GameMaster.Instance.Inventory.ResyncWithServer();
        Play.Until(() => GameMaster.Instance.LevelManager.CurLvl == 2 && dialog.IsShown);
        // the mayor's lines, a tap after each: the welcome chapter, then the production chapter
        foreach (string line in new[] { "mayor_welcome_1", "mayor_welcome_2", "mayor_production_1" })
        {
            // Each line is matched against the server's tutorial text. Time passes before the tap
            // so the dialog is ready for it.
            Play.Until(() => dialog.BodyText.text == (string)lines[line]);
            Play.Frames(0.8);
            Lean.LeanTouch.RaiseFingerTap(new Lean.LeanFinger(0, Vector2.zero));
        }
        // After the last line the dialog closes and the friend list is locked while the build menu
        // stays open, steering the player to it.
        Play.Until(() => !dialog.IsShown && !Gui.buttons.friendListButton.interactable);
        Assert.True(Gui.buttons.buildMenuButton.interactable);

        Assert.True(GameHost.Press("buildMenuButton"));
        // Unity's == reports a destroyed object as null, so this waits for the chapter to be
        // removed.
        Play.Until(() => chapter == null);
        Assert.True(Gui.buttons.friendListButton.interactable);
        Assert.Contains(UnityEngine.Analytics.AnalyticsEvent.Sent, e => e.name == "tutorial_complete");
    }

    [Fact]
    public void TheThemeMusicPlaysAndWindowsAndButtonsPlayTheirSounds()
    {
        Play.ToVillage();
        AudioManager audio = GameMaster.Instance.AudioManager;
        Assert.True(audio.Music.isPlaying);
        Assert.True(GameHost.Press("SettingsButton"));
        // Sound is one audio source, so its clip name shows the sound played most recently.
        Assert.Equal("snd_window_popup", audio.Sound.clip.name);
        Gui.frames.settings.soundEnabled.OnPointerClick(null);
        Assert.Equal("snd_button_pressed", audio.Sound.clip.name);
        float volume;
        audio.master.GetFloat("SoundVolume", out volume);
        // Switching sound off sets the mixer's SoundVolume to -80 dB, the floor of a Unity mixer.
        Assert.Equal(-80f, volume);
        Assert.True(GameHost.Press("backgroundCloseButton"));
        Assert.False(Gui.frames.settings.IsShown);
        Assert.Equal("snd_window_close", audio.Sound.clip.name);
    }

    [Fact]
    public void SettingsShowTheVersionAndOpenTheSupportMailAndWebsite()
    {
        Play.ToVillage();
        Assert.True(GameHost.Press("SettingsButton"));
        Play.Frames(0.1);
        VersionNumberUUID version = Gui.frames.settings.GetComponentInChildren<VersionNumberUUID>();
        // The label has three parts joined by " - ": the version, the device UUID and the server
        // environment.
        Assert.Equal("1.0.0 - " + UserConfig.UUID + " - Server Environment: Production", version.label.text);

        // The list is cleared so the indexes below follow the order of the presses: mail first,
        // then website, then the changed mail.
        Application.openedURLs.Clear();
        Assert.True(GameHost.Press("SupportMailButton"));
        Assert.True(GameHost.Press("WebsiteButton"));
        Assert.StartsWith("mailto:support@example.com?subject=Support%20request%20", Application.openedURLs[0]);
        // The comma's escape is lowercased first, so either hex case matches.
        Assert.Contains("&body=Dear%20support%20team%2c", Application.openedURLs[0].Replace("%2C", "%2c"));
        Assert.Equal("https://example.com/village", Application.openedURLs[1]);

        // a subject without the placeholder is escaped as well
        Gui.frames.settings.GetComponentsInChildren<OpenUrlButtonController>().First(c => c.name == "SupportMailButton").Subject = "Ideas & praise";
        Assert.True(GameHost.Press("SupportMailButton"));
        // The ampersand is escaped as %26 and the spaces as %20, so the subject cannot end the
        // query early.
        Assert.StartsWith("mailto:support@example.com?subject=Ideas%20%26%20praise&body=", Application.openedURLs[2]);
    }

    [Fact]
    public void CreditsScrollWhileShown()
    {
        Play.ToVillage();
        GUIFrameWindowCredits credits = UnityEngine.Object.FindObjectOfType<GUIFrameWindowCredits>();
        Assert.True(GameHost.Press("SettingsButton"));
        Assert.True(GameHost.Press("CreditsButton"));
        ScrollRect scroll = credits.creditsAutoScroll.GetComponent<ScrollRect>();
        // The scroll starts at the top, where the normalized position is 1, so a value below 0.9
        // shows it is moving.
        Play.Until(() => scroll.verticalNormalizedPosition < 0.9f);
        Assert.True(GameHost.Press("backgroundCloseButton"));
        // Once the window is closed the position must stay where it was.
        float stopped = scroll.verticalNormalizedPosition;
        Play.Frames(0.2);
        Assert.Equal(stopped, scroll.verticalNormalizedPosition);
    }

    [Fact]
    public void BackKeyClosesTheWindowThenAsksToQuit()
    {
        Play.ToVillage();
        Assert.True(GameHost.Press("SettingsButton"));
        // The first Escape closes the open settings window. The second, with no window open,
        // brings up the quit confirmation.
        Input.PressKey(KeyCode.Escape);
        Play.Frames(0.1);
        Assert.False(Gui.frames.settings.IsShown);

        Input.PressKey(KeyCode.Escape);
        Play.Frames(0.1);
        GUIFrameWindowConfirmation dialog = Gui.frames.confirmationDialoge;
        Assert.True(dialog.IsShown);
        Assert.Equal((string)Play.Server.Localisation["gui"]["dialoge_close_game_body"], dialog.BodyText.text);
        // The flag is cleared before the press so only Yes can set it, and cleared again after so
        // it does not leak into other tests.
        Application.quitRequested = false;
        Assert.True(GameHost.Press("YesButton"));
        Assert.True(Application.quitRequested);
        Application.quitRequested = false;
    }

    [Fact]
    public void DebugConsoleFlagsErrorsAndListsThem()
    {
        Play.ToVillage();
        Console console = Console.Instance;
        Debug.LogError("services console check");
        // The collapsed console label turns red as soon as an error is logged.
        Assert.Contains("red", console.consoleLabel.text);
        console.show.OnPointerClick(null);
        Assert.True(console.guiLogWindow.activeSelf);
        // Opening the log window has to list an item holding the logged message.
        Assert.Contains(console.contentAnchor.GetComponentsInChildren<ConsoleItem>(), i => i.text.text.Contains("services console check"));
    }
}
