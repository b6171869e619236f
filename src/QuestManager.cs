/*
 * Keeps the active quests in one dictionary keyed by server id, creates the matching controller
 * type for each quest category, and schedules timed work. AddQuests creates controllers for ids it
 * has not seen. HandleChanges forwards updates for known ids and adds the rest. FetchNewQuests
 * requests the server's quest list and passes it through both. Quests with an ending time, except
 * seasonal ones, share one Invoke-based reset timer aimed at the earliest known end; when it
 * fires, that quest is destroyed and the timer is re-aimed. Removing a quest triggers a new fetch,
 * which is randomly delayed for standard and daily quests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class QuestManager : MonoBehaviour
{
    /// <summary>
    /// Each id appears at most once, because every add checks ContainsKey first.
    /// </summary>
    public Dictionary<int, QuestController> currentQuests = new Dictionary<int, QuestController>();
    /// <summary>
    /// End time of the pending ResetQuest invoke; DateTime.MaxValue means none is pending. It is
    /// set to that value in Awake and at the start of RecheckTimeouts.
    /// </summary>
    private DateTime nextTimeToReset;
    /// <summary>
    /// Id of the quest that ResetQuest will destroy.
    /// </summary>
    private int nextEndingQuest;
    private QuestControllerGuild _currentGuildQuest;
    /// <summary>
    /// The guild quest most recently added by AddQuests.
    /// </summary>
    public QuestControllerGuild CurrentGuildQuest { get; private set; }

    /// <summary>
    /// The seasonal quest most recently added by AddQuests.
    /// </summary>
    public QuestControllerSeasonal CurrentSeasonalQuest { get; private set; }

    /// <summary>
    /// Handles the categories in a fixed order: standard, daily, village, seasonal, neighbourhood.
    /// Category keys are QuestCategory enum names. A quest is created only if its id is not yet
    /// known, so a quest list sent again adds nothing twice. With reset set, the dictionary is
    /// cleared first, and DestroyQuest is not called on the removed controllers.
    /// </summary>
    public void AddQuests(Dictionary<string, List<QuestServerData>> quests, bool reset = false)
    {
        if (reset)
        {
            currentQuests.Clear();
        }

        // The reset above has already happened even when quests is null.
        if (quests == null)
        {
            Debug.LogError("No quests found");
            return;
        }

        if (quests.ContainsKey(QuestCategory.standard_quest.ToString()))
        {
            foreach (QuestServerData serverData in quests[QuestCategory.standard_quest.ToString()])
            {
                if (!currentQuests.ContainsKey(serverData.id))
                {
                    QuestControllerStandard newQuest = new QuestControllerStandard(serverData);
                    AddQuest(newQuest);
                    Messenger.Broadcast("questAdded" + QuestCategory.daily_quest, (QuestController)newQuest);
                }
            }
        }

        // Daily quests use the same standard controller as standard quests.
        if (quests.ContainsKey(QuestCategory.daily_quest.ToString()))
        {
            foreach (QuestServerData serverData in quests[QuestCategory.daily_quest.ToString()])
            {
                if (!currentQuests.ContainsKey(serverData.id))
                {
                    QuestControllerStandard newQuest = new QuestControllerStandard(serverData);
                    AddQuest(newQuest);
                    Messenger.Broadcast("questAdded" + QuestCategory.daily_quest, (QuestController)newQuest);
                }
            }
        }

        if (quests.ContainsKey(QuestCategory.village_quest.ToString()))
        {
            foreach (QuestServerData serverData in quests[QuestCategory.village_quest.ToString()])
            {
                if (!currentQuests.ContainsKey(serverData.id))
                {
                    QuestControllerVillage newQuest = new QuestControllerVillage(serverData);
                    AddQuest(newQuest);
                    Messenger.Broadcast("questAdded" + QuestCategory.village_quest, (QuestController)newQuest);
                    // IS amounts are filled from the inventory right away, and a fresh fetch
                    // follows. The fetch's answer re-enters AddQuests, but by then this id is
                    // known, so the quest is not created again.
                    newQuest.GetCurrentValuesFromInventory();
                    GameMaster.Instance.QuestManager.FetchNewQuests();
                }
            }
        }

        if (quests.ContainsKey(QuestCategory.seasonal_quest.ToString()))
        {
            foreach (QuestServerData serverData in quests[QuestCategory.seasonal_quest.ToString()])
            {
                if (!currentQuests.ContainsKey(serverData.id))
                {
                    var questController = new QuestControllerSeasonal(serverData);

                    // Only the last seasonal quest in the list stays referenced here.
                    CurrentSeasonalQuest = questController;

                    // Set a timeout for fetching new quests, when the current
                    // mission has ended - this is needed so that the server can
                    // manage the button to access the new quest after the
                    // current one is completed.
                    GameMaster.Instance.TimeManager.ClearTimeStamp(Convert.ToDateTime(CurrentSeasonalQuest.ServerData.ending_at).ToUniversalTime());
                    GameMaster.Instance.TimeManager.AddTimer(Convert.ToDateTime(CurrentSeasonalQuest.ServerData.ending_at).ToUniversalTime(),FetchNewQuestsDelayed);

                    AddQuest(questController);
                    Messenger.Broadcast("questAdded" + QuestCategory.seasonal_quest, (QuestController)questController);
                    // IS amounts are filled and a fetch is triggered only while info is
                    // "complete".
                    if(questController.ServerData.info == "complete")
                    {
                        questController.GetCurrentValuesFromInventory();
                        GameMaster.Instance.QuestManager.FetchNewQuests();
                    }

                    // An open contribute window is refreshed with the new controller, read back
                    // from the dictionary that was just filled.
                    if (Singleton<GUIController>.Instance.frames.questInfoSeasonalContribute.IsShown)
                    {
                        Singleton<GUIController>.Instance.frames.questInfoSeasonalContribute.UpdateQuestDisplay(currentQuests[questController.ServerData.id], false);
                    }
                }
            }
        }

        if (quests.ContainsKey(QuestCategory.neighbourhood_quest.ToString()))
        {
            foreach (QuestServerData serverData in quests[QuestCategory.neighbourhood_quest.ToString()])
            {
                if (!currentQuests.ContainsKey(serverData.id))
                {
                    // A neighbourhood quest becomes the guild quest; a later one replaces the
                    // reference.
                    CurrentGuildQuest = new QuestControllerGuild(serverData);
                    AddQuest(CurrentGuildQuest);
                    Messenger.Broadcast("questAdded" + QuestCategory.neighbourhood_quest, (QuestController)CurrentGuildQuest);
                }
            }
        }
    }

    /// <summary>
    /// Adds the controller under its server id. If the quest ends on the reset timer and ends
    /// before the currently scheduled reset, the timer is moved to it. With a reset pending in 5
    /// hours, a quest ending in 2 hours re-arms the timer, while one ending in 8 hours waits for
    /// RecheckTimeouts.
    /// </summary>
    public void AddQuest(QuestController quest)
    {
        if (!currentQuests.ContainsKey(quest.ServerData.id))
        {
            if (EndsOnResetTimer(quest))
            {
                // DateTime.Parse uses the current culture and throws on an unparsable ending_at.
                DateTime endingAt = DateTime.Parse(quest.ServerData.ending_at);
                if (endingAt < nextTimeToReset)
                {
                    SetResetTime(quest.ServerData.id, endingAt);
                }
            }
            currentQuests.Add(quest.ServerData.id, quest);
        }
        else
        {
            Debug.LogWarning("Quest " + quest.ServerData.id + " already exists");
        }
    }

    /// <summary>
    /// A quest with an ending time ends on the reset timer, unless it is seasonal: a seasonal
    /// quest's end is left to its own timer, whose fetch finds it failed and shows the final window.
    /// </summary>
    private static bool EndsOnResetTimer(QuestController quest)
    {
        return !string.IsNullOrEmpty(quest.ServerData.ending_at) && quest.category != QuestCategory.seasonal_quest;
    }

    /// <summary>
    /// Returns null for unknown ids.
    /// </summary>
    public QuestController GetQuest(int id)
    {
        if (currentQuests.ContainsKey(id))
        {
            return currentQuests[id];
        }
        return null;
    }

    /// <summary>
    /// Only one reset is pending at a time: the earlier invoke is cancelled, and the new one fires
    /// one second after the computed duration, e.g. a duration of 30 fires after 31 seconds.
    /// </summary>
    private void SetResetTime(int questID, DateTime time)
    {
        CancelInvoke("ResetQuest");
        nextEndingQuest = questID;
        nextTimeToReset = time;
        Invoke("ResetQuest", TimeHelper.GetDurationToEndTime(time) + 1);
    }

    /// <summary>
    /// Forgets the current target, then scans every quest that ends on the reset timer. Each end
    /// earlier than the best so far re-arms the timer, so after the scan the pending invoke belongs
    /// to the earliest end. With no such quest, the target stays at DateTime.MaxValue.
    /// </summary>
    private void RecheckTimeouts()
    {
        nextTimeToReset = DateTime.MaxValue;
        foreach (QuestController quest in currentQuests.Values)
        {
            if (!EndsOnResetTimer(quest))
            {
                continue;
            }
            DateTime questEndingAt = DateTime.Parse(quest.ServerData.ending_at);
            if (questEndingAt < nextTimeToReset)
            {
                SetResetTime(quest.ServerData.id, questEndingAt);
            }
        }
    }

	/// <summary>
	/// Goes through the categories in QuestCategory declaration order and ignores keys that are not
	/// enum names. Known quests receive UpdateStatus with the new data; unknown ones are added one
	/// at a time. FetchNewQuests calls AddQuests first, so quests new to that fetch are already
	/// known here and just get UpdateStatus.
	/// </summary>
	public void HandleChanges(Dictionary<string, List<QuestServerData>> quest_list)
	{
		foreach(string categoryName in Enum.GetNames(typeof(QuestCategory)))
		{
			if(quest_list.ContainsKey(categoryName))
			{
				foreach(var serverData in quest_list[categoryName])
				{
					
					if(currentQuests.ContainsKey(serverData.id))
					{
                        var controller = currentQuests[serverData.id];
                        controller.UpdateStatus(serverData);
					}
					else
					{
						// serverData.category must be an enum name, because AddQuests looks only
						// at those keys; otherwise the quest is not added.
						AddQuests(new Dictionary<string, List<QuestServerData>>{{serverData.category, new List<QuestServerData>{serverData}}}, false);
					}
				}
			}
		}
	}

    /// <summary>
    /// Invoked by name from SetResetTime. It destroys the quest that reached its end if that quest
    /// is still present, then searches for the next one to end.
    /// </summary>
    private void ResetQuest()
    {
        if(currentQuests.ContainsKey(nextEndingQuest))
        {
            currentQuests[nextEndingQuest].DestroyQuest();
        }
        RecheckTimeouts();
    }
    
    /// <summary>
    /// Standard and daily quests are replaced after a random delay; all other categories trigger an
    /// immediate fetch.
    /// </summary>
    public void RemoveQuest(QuestController questController)
    {
        if(currentQuests.ContainsKey(questController.ServerData.id))
        {
            currentQuests.Remove(questController.ServerData.id);
        }

        if(questController.category == QuestCategory.standard_quest|| questController.category == QuestCategory.daily_quest)
        {
            FetchNewQuestsDelayed();
        }
        else
        {
            FetchNewQuests();
        }
    }

    /// <summary>
    /// Cancels every FetchNewQuests invoke already scheduled by FetchNewQuestsDelayed.
    /// </summary>
    public void CancelFetchQuestsDelayed()
    {
        CancelInvoke("FetchNewQuests");
    }

    /// <summary>
    /// The delay in seconds comes from global["quest_spawn_delay"], and that key must exist. With
    /// no max, the delay is exactly min. Otherwise max is truncated to an int, so min 10 and max
    /// 30.7 draw a delay between 10 and 30.
    /// </summary>
    public void FetchNewQuestsDelayed()
    {
        BalancingRange range = GameMaster.Instance.Balancing.global["quest_spawn_delay"];
        float interval = UnityEngine.Random.Range(range.min, range.max == null? range.min :(int)range.max);
        Invoke("FetchNewQuests", interval);
    }

    public void FetchNewQuests()
    {
        var request = new ServerRequest<Dictionary<string, List<QuestServerData>>>("gamestate/quests");
        request.subkey = "quest_list";
        // AddQuests runs before HandleChanges, so HandleChanges sees every listed quest as known
        // and updates its status.
        request.positiveAction = allQuests =>
        {
            AddQuests(allQuests);
            HandleChanges(allQuests);
        };
        request.Send();
    }

    /// <summary>
    /// Starts with no reset pending, so the first quest with any ending time before
    /// DateTime.MaxValue arms the timer.
    /// </summary>
    private void Awake()
    {
        nextTimeToReset = DateTime.MaxValue;
    }
}
