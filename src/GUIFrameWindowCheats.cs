/*
 * Debug window whose buttons only work when the server controller allows cheats. Otherwise Awake
 * destroys both the cheat mode button and this window. Show labels the fast mode button with the
 * current server-side state. God mode and fast mode send fakePost requests that restart the game
 * on success. Resync and screenshot act locally. Every button except reset closes the current
 * frame straight away.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIFrameWindowCheats : GUIFrameWindow
{
    public Button godModeButton;
    public Button resetButton;
    public Button fastModeButton;
    public Button resyncButton;
    public Button screenshotButton;
    public Button closeButton;
    public Button cheatModeButton;

    public override void Awake()
    {
        base.Awake();

        if (GameMaster.Instance.ServerController.CheckAllowCheats())
        {
            godModeButton.onClick.AddListener(GodMode);
            resetButton.onClick.AddListener(ResetPlayer);
            fastModeButton.onClick.AddListener(FastMode);
            resyncButton.onClick.AddListener(Resync);
            screenshotButton.onClick.AddListener(Screenshot);
        }
        else
        {
            // Destroy takes effect at the end of the frame, so base.Awake has already run for this
            // window.
            Destroy(cheatModeButton.gameObject);
            
            Destroy(gameObject);
        }
    }

    public override void Show()
    {
        string fastmodetext = "Fast Mode ";
        // The label reflects the state stored in the user's server data, not a local toggle.
        if (GameMaster.Instance.UserConfig.ServerData.fast_mode)
        {
            fastmodetext += "[ON]";
        }
        else
        {
            fastmodetext += "[OFF]";
        }
        fastModeButton.GetComponentInChildren<Text>().text = fastmodetext;

        base.Show();
    }

    void ResetPlayer()
    {
        // The reset is routed through the confirmation dialog, so ResetPlayer runs only when Yes
        // is pressed.
        Singleton<GUIController>.Instance.frames.confirmationDialoge.Show(GUIFrameWindowConfirmation.WindowType.YesNo, "Reset Player", "Are you sure you want to reset the player progress?", GameMaster.Instance.GameStateManager.ResetPlayer);

    }

    void GodMode()
    {
        ServerRequest req = new ServerRequest("accounts/god");
        req.fakePost = true;
        req.positiveAction = Singleton<SceneLoadingManager>.Instance.RestartGame;
        req.Send();

        // The frame is hidden at once, without waiting for the server response that restarts the
        // game.
        Singleton<GUIController>.Instance.HideCurrentFrame();
    }

    void FastMode()
    {
        ServerRequest req = new ServerRequest("accounts/fast_mode");
        req.fakePost = true;
        req.positiveAction = Singleton<SceneLoadingManager>.Instance.RestartGame;
        req.Send();

        Singleton<GUIController>.Instance.HideCurrentFrame();
    }

    void Screenshot()
    {
        // Screenshot mode is switched on before this window closes.
        Singleton<GUIController>.Instance.ScreenshotMode = true;

        Singleton<GUIController>.Instance.HideCurrentFrame();
    }

    void Resync()
    {
        GameMaster.Instance.Inventory.ResyncWithServer();
        GameMaster.Instance.QuestManager.FetchNewQuests();

        Singleton<GUIController>.Instance.HideCurrentFrame();
    }

}
