using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the game as the program does: the host's boot, frames, and the player's presses.</summary>
static class Play
{
    public static GameServer.Server Server { get { return GameHost.Server; } }

    public static GameStateManager State { get { return GameMaster.Instance.GameStateManager; } }

    public static void Boot()
    {
        PlayerPrefs.DeleteAll();
        GameHost.Boot();
    }

    public static void Until(Func<bool> done, double seconds = 20)
    {
        Assert.True(Engine.RunUntil(done, seconds), "timed out");
    }

    public static void Frames(double seconds)
    {
        Engine.RunUntil(() => false, seconds);
    }

    public static void ConfirmTerms()
    {
        Until(() => GameMaster.Instance != null && State.consentWindow.IsShown && State.consentWindow.ConfirmButton.gameObject.activeInHierarchy);
        Assert.True(GameHost.Press("ConfirmButton"));
    }

    public static void AnswerPush(string button)
    {
        Until(() => State.consentWindow.IsShown && !State.consentWindow.ConfirmButton.gameObject.activeSelf);
        Assert.True(GameHost.Press(button));
    }

    /// <summary>A first start up to the loaded village: terms confirmed, push accepted.</summary>
    public static void ToVillage()
    {
        Boot();
        ConfirmTerms();
        AnswerPush("AcceptButton");
        Until(() => GameHost.VillagesLoaded == 1, 30);
    }

    /// <summary>The guild button in the friends drawer, shown while the player holds a guild token.</summary>
    public static void PressGuildButton()
    {
        GameMaster.Instance.Inventory["guild_token"] = 1;
        Assert.True(GameHost.Press("friendListButton"));
        Assert.True(GameHost.Press("GuildButton"));
    }

    public static GameServer.Account Account()
    {
        return Server.FindAccount(GameMaster.Instance.UserConfig.ServerData.auth_token);
    }
}
