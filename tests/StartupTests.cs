/*
 * Checks the boot sequence from a fresh start to the village: the version check, localisation and
 * terms consent, guest account creation, login with a saved token and the wait for a slow asset
 * list. Tests that need an early step start with Play.Boot and change the server or PlayerPrefs
 * before the game reaches that step; the others start from Play.ToVillage. Progress is read from
 * GameHost.VillagesLoaded, which rises by one for each village load.
 */
using System.Linq;
using com.adjust.sdk;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartupTests
{
    [Fact]
    public void OlderAppVersionStopsAtTheUpdateWindow()
    {
        Play.Boot();
        // The server's minimum version is raised right after boot; the game then stops at the
        // update window.
        Play.Server.ApiVersionMin = "9.0";
        Play.Until(() => GameMaster.Instance != null && Play.State.updateWindow.IsShown);
        // A further second shows nothing follows: no consent window and no localisation load.
        Play.Frames(1);
        Assert.False(Play.State.consentWindow.IsShown);
        Assert.False(GameMaster.Instance.LocaManager.IsLocaLoaded);
    }

    [Fact]
    public void LocalisationLoadsBeforeTheTermsConsent()
    {
        Play.Boot();
        Play.Until(() => GameMaster.Instance != null && Play.State.consentWindow.IsShown);
        Assert.True(GameMaster.Instance.LocaManager.IsLocaLoaded);
        Assert.Equal("en_GB", PlayerPrefs.GetString("language"));
        // The expected text comes from the server's localisation table, so the window shows loaded
        // server text.
        string consentText = (string)Play.Server.Localisation["gui"]["settings_consent_gdpr"];
        Assert.Equal(consentText, Play.State.consentWindow.ContentText.text);
        // the terms are confirmed, not answered yes or no
        Assert.False(Play.State.consentWindow.AcceptButton.gameObject.activeInHierarchy);
        Assert.False(Play.State.consentWindow.RejectButton.gameObject.activeInHierarchy);
    }

    [Fact]
    public void ConfirmingTheTermsIsKeptAndAskedOnce()
    {
        Play.ToVillage();
        Assert.Equal("true", PlayerPrefs.GetString("termsConsent"));
        Assert.True(UnityEngine.Analytics.Analytics.enabled);

        // After a restart the village loads a second time without the consent window, since the
        // saved answer is read.
        Singleton<SceneLoadingManager>.Instance.RestartGame();
        Play.Until(() => GameHost.VillagesLoaded == 2, 30);
        Assert.False(Play.State.consentWindow.IsShown);
    }

    [Fact]
    public void FirstStartCreatesAGuestAccountAndLoadsTheVillage()
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();
        // The guest account is keyed to the device id, and its token is saved in PlayerPrefs for
        // later logins.
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, account.Uuid);
        Assert.Equal(account.Token, PlayerPrefs.GetString("auth_token"));

        GameMaster master = GameMaster.Instance;
        Assert.NotNull(master.Balancing);
        Assert.Equal(account.Inventory["soft"], master.Inventory["soft"]);
        Assert.NotEmpty(account.Buildings);
        Assert.All(account.Buildings, b => Assert.NotNull(master.BuildingManager.GetBuilding(b.id)));
        // A short wait lets the loading scene unload after the main scene is up.
        Play.Frames(0.2);
        Assert.True(SceneManager.GetSceneByName("scene_Main").isLoaded);
        Assert.False(SceneManager.GetSceneByName("scene_Loading").isLoaded);
    }

    [Fact]
    public void RestartLogsInWithTheSavedToken()
    {
        Play.ToVillage();
        int accounts = Play.Server.Accounts.Count;
        // Tracked events are cleared so the login event found later comes from the restart.
        Adjust.TrackedEvents.Clear();

        Singleton<SceneLoadingManager>.Instance.RestartGame();
        Play.Until(() => GameHost.VillagesLoaded == 2, 30);

        Assert.Contains(Adjust.TrackedEvents, e => e.eventToken == "ADJUST_EVENT_TOKEN_USER_LOGIN");
        // No new account was made: the saved token logged into the existing one.
        Assert.Equal(accounts, Play.Server.Accounts.Count);
        Assert.Equal(PlayerPrefs.GetString("auth_token"), GameMaster.Instance.UserConfig.ServerData.auth_token);
        // the reloaded scene's console gives way to the kept one
        Play.Frames(0.2);
        Assert.Single(Object.FindObjectsOfType<Console>());
    }

    [Fact]
    public void ALateAssetListIsWaitedForBeforeTheVillage()
    {
        Play.Boot();
        // Requests under that path are held for three seconds; the first village load still comes,
        // with the asset bundle set.
        Play.Server.SlowPath = "cdn/assets/platform/";
        Play.Server.SlowDelay = System.TimeSpan.FromSeconds(3);
        Play.ConfirmTerms();
        Play.AnswerPush("AcceptButton");
        Play.Until(() => GameHost.VillagesLoaded == 1, 30);
        Assert.NotNull(GameMaster.Instance.AssetBundleManager.bundle);
    }

    [Fact]
    public void UnknownTokenIsClearedAndTheLoginWindowShown()
    {
        Play.Boot();
        // Consent is preset so boot goes on to login, with a token the server does not know.
        PlayerPrefs.SetString("termsConsent", "true");
        PlayerPrefs.SetString("auth_token", "unknown");
        Play.Until(() => GameMaster.Instance != null && Play.State.loginWindow.IsShown);
        // The unknown token is wiped from PlayerPrefs and no village loads.
        Assert.Equal("", PlayerPrefs.GetString("auth_token"));
        Assert.Equal(0, GameHost.VillagesLoaded);
    }
}
