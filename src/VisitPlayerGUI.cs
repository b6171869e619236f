using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The GUI shown instead of the own GUI while visiting another village: who is visited, how many
/// gift pickups are left there, and the way home.
/// </summary>
public class VisitPlayerGUI : MonoBehaviour
{
    public Text PlayerNameText;
    public Text PlayerLevelText;
    public Text ActionsLeftText;
    public Button HomeButton;

    private int actionsLeftCount;

    /// <summary>
    /// Gift pickups the visitor still has; the text follows every change.
    /// </summary>
    public int ActionsLeftCount
    {
        get
        {
            return actionsLeftCount;
        }
        set
        {
            actionsLeftCount = value;
            ActionsLeftText.text = actionsLeftCount.ToString("N0");
        }
    }

    private void Awake()
    {
        // Visiting player -1 means going back to the own village.
        HomeButton.onClick.AddListener(() => GameMaster.Instance.GameStateManager.VisitPlayer(-1));
    }

    public void SetOtherPlayerData(VisitPlayerData player)
    {
        PlayerNameText.text = player.username;
        PlayerLevelText.text = player.level.ToString();
    }
}
