using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A seasonal quest, in which many players together construct a building.
/// 
/// There are three states for this quest, mirroring the state in
/// ServerData.info:
/// 
/// complete: The building is under construction - players are encouraged to
/// also construct more buildings
/// 
/// contribute: The building is done. There are some optional tasks, for which
/// more points can be gathered, before the event is over.
/// 
/// endless: The event is over, and people are just allowed to contribute to
/// the existing tasks forever.
/// 
/// </summary>
public class QuestControllerSeasonal : QuestControllerBuildingBased
{
    public QuestControllerSeasonal(QuestServerData serverData) : base(serverData)
	{
	}

    /// <summary>
    /// "contribute" and "endless" share the same dialog. An unknown info value returns before
    /// base.Show runs.
    /// </summary>
    public override void Show()
    {
        // Show the correct next dialog to the player, depending on the quest
        // info received by the server...

        switch (ServerData.info) {
        case "complete":
            Singleton<GUIController>.Instance.frames.questInfoSeasonalConstruct.Show(this);
            break;

        case "contribute":
            Singleton<GUIController>.Instance.frames.questInfoSeasonalContribute.Show(this);
            break;

        case "endless":
            Singleton<GUIController>.Instance.frames.questInfoSeasonalContribute.Show(this);
            break;

        default:
            Debug.LogWarning(ServerData.info + " is not expected");
            return;
        }

        base.Show();
    }

    /// <summary>
    /// A "failed" status shows the final seasonal message before the base class applies the new
    /// data.
    /// </summary>
    public override void UpdateStatus(QuestServerData serverData)
    {
        // If the destroy animation should play, we show the seasonal quest
        // final message - else, we don't do anything...
        if (serverData.status == "failed")
        {
            Singleton<GUIController>.Instance.frames.seasonalQuestFinal.Show();
        }

        base.UpdateStatus(serverData);
    }

}
