/*
 * Town hall window that fills its statistics from the building manager, the inventory counters and
 * the given building, then shows itself and binds the upgrade button. The best rank is fetched by
 * a coroutine that runs alongside, so the rank text is set after the window is already open. Open
 * and close messages are switched off, and Hide broadcasts buildingClosed instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class GUIFrameWindowTownhall : GUIFrameWindow
{
    public Text LevelText;
    public Text BuildingsCountText;
    public Text ResidenceCountText;
    public Text AchievementCountText;
    public Text RankText;
    public Text QuestsText;
    public Text GuildQuestsText;
    public Text VillageQuestsText;

    private UpgradeButton upgradeButton;

    public override void Awake()
    {
        this.upgradeButton = base.GetComponentInChildren<UpgradeButton>();
        sendOpenCloseMessages = false;
        base.Awake();
    }

    public void Open(BuildingController townHallBuilding)
    {
        BuildingsCountText.text = GameMaster.Instance.BuildingManager.BuildingCount.ToString();
        // Shown as placed over available, for example 3/5.
        ResidenceCountText.text = GameMaster.Instance.BuildingManager.GetPlacedCount("residence").ToString() + "/" + GameMaster.Instance.BuildingManager.GetAvailableCount("residence").ToString();
        LevelText.text = townHallBuilding.Level.ToString();
        AchievementCountText.text = GameMaster.Instance.Inventory["achievement_count"].ToString();
        // The sum of the standard and daily counters, for example 4 and 2 show 6.
        QuestsText.text = (GameMaster.Instance.Inventory["standard_quest_count"] + GameMaster.Instance.Inventory["daily_quest_count"]).ToString();
        GuildQuestsText.text = GameMaster.Instance.Inventory["guild_quest_count"].ToString();
        VillageQuestsText.text = GameMaster.Instance.Inventory["village_quest_count"].ToString();
        StartCoroutine(GetBestRank());
        base.Show();
        upgradeButton.Setup(townHallBuilding, this);
    }

    public override void Hide()
    {
        base.Hide();
        Messenger.Broadcast("buildingClosed");
    }

    private IEnumerator GetBestRank()
    {
        ServerResponse req = new ServerResponse(this, "social/leaderboards/ranks", null);
        yield return req.coroutine;
        RanksList list = ServerController.DeserializeData<RanksList>(req.dataResponse);

        // Only the soft_currency rank is shown. "N0" adds group separators, so 12345 reads 12,345
        // in an English culture.
        RankText.text = list.ranks["soft_currency"].ToString("N0");
    }

    /// <summary>
    /// The shape the leaderboard response is deserialized into. ranks maps each key to an integer
    /// rank.
    /// </summary>
    private class RanksList
    {
        public Dictionary<string, int> ranks;
    }
}
