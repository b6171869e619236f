/*
 * Handles the Escape key, which Unity also raises for the Android back button, as stepwise back
 * navigation: close the open GUI frame first, otherwise leave another player's view, otherwise ask
 * before quitting.
 */
using UnityEngine;
using UnityEngine.Events;

public class AndroidNavQuickfix : MonoBehaviour {
	
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (GUIController.Instance != null)
            {
                if (GUIController.Instance != null && GUIController.Instance.currentFrame != null)
                {
                    GUIController.Instance.HideCurrentFrame();
                } 
                else if (!GameMaster.Instance.ServerController.IsAtOwnPlayer)
                {
                    GameMaster.Instance.GameStateManager.VisitPlayer(-1);
                }
                else
                {
                    // The quit happens only in the callback, when the player confirms the Yes/No
                    // dialog.
                    GUIController.Instance.frames.confirmationDialoge.Show(GUIFrameWindowConfirmation.WindowType.YesNo,
                        GameMaster.Instance.LocaManager.GetLocalisedString("gui", "dialoge_close_game_header"),
                    GameMaster.Instance.LocaManager.GetLocalisedString("gui", "dialoge_close_game_body"),
                    () => Application.Quit());
                }
            }
            else
            {
                // Without a GUIController no dialog can be shown, so Escape quits at once.
                Application.Quit();
            }
        }
    }
}
