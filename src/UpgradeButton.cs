using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Upgrade control of a building window. Setup shows the next level's cost beside the button while
/// the window is open; a press asks the building to upgrade, and OnUpgrade fires once the upgrade
/// has actually started (the payment may still be declined in its dialog).
/// </summary>
public class UpgradeButton : MonoBehaviour
{
    public event Action OnUpgrade;

    private Button button;
    private BuildingController building;
    private GUIFrameWindow window;
    private bool waitingForUpgrade;

    private void Awake()
    {
        button = GetComponentInChildren<Button>(true);
        button.onClick.AddListener(Upgrade);
    }

    public void Setup(BuildingController building, GUIFrameWindow window)
    {
        StopWaitingForUpgrade();
        this.building = building;

        if (this.window != null)
        {
            this.window.OnFrameHide -= HideDescription;
        }
        this.window = window;
        window.OnFrameHide += HideDescription;

        // At the top level there is nothing to upgrade to, so the button is hidden.
        bool hasNextLevel = building.BalancingData.levels.ContainsKey(building.Level + 1);
        gameObject.SetActive(hasNextLevel);
        if (hasNextLevel)
        {
            button.interactable = !building.IsUnderConstruction;
            Singleton<GUIController>.Instance.frames.upgradeDescription.Show(building, button.transform as RectTransform);
        }
        else
        {
            HideDescription();
        }
    }

    private void Upgrade()
    {
        if (building == null || building.IsUnderConstruction)
        {
            return;
        }
        if (!waitingForUpgrade)
        {
            waitingForUpgrade = true;
            Messenger.AddListener("construction", ConstructionStarted);
        }
        building.TryStartConstructionLocally(building.Level, true);
    }

    private void ConstructionStarted()
    {
        // "construction" is broadcast after the process is created but before
        // IsUnderConstruction is set.
        if (building != null && building.ConstructionProcess != null)
        {
            StopWaitingForUpgrade();
            if (OnUpgrade != null)
            {
                OnUpgrade();
            }
        }
    }

    private void StopWaitingForUpgrade()
    {
        if (waitingForUpgrade)
        {
            waitingForUpgrade = false;
            Messenger.RemoveListener("construction", ConstructionStarted);
        }
    }

    private void HideDescription()
    {
        Singleton<GUIController>.Instance.frames.upgradeDescription.Hide();
    }

    private void OnDestroy()
    {
        StopWaitingForUpgrade();
        if (window != null)
        {
            window.OnFrameHide -= HideDescription;
        }
    }
}
