/*
 * Starts a tutorial chapter when the village quest counter changes. The chapter is skipped if the
 * counter is already above zero, or if the first village quest found is in the completed state.
 */
using UnityEngine;

public class TutorialChapterVillageQuestCompleted : TutorialChapter {

	private QuestControllerVillage villageQuest;

	protected override bool CheckCompletion ()
	{
		if(GameMaster.Instance.Inventory["village_quest_count"] > 0)
		{
			return true;
		}
		else
		{
			foreach (var quest in GameMaster.Instance.QuestManager.currentQuests.Values)
			{
				QuestControllerVillage vq = quest as QuestControllerVillage;
				if(vq != null)
				{
					if(vq.NotificationState == NotificationState.completed)
					{
						return true;
					}
					// Later village quests are not checked.
					break;
				}
			}
		}
		return false;
	}

	protected override void ListenForStart ()
	{
		// Any relative update of "village_quest_count" starts the chapter, whatever the amount.
		Messenger.AddListener<string, int>("inventoryRelativeUpdate_" + "village_quest_count", VillageQuestCompleted);
	}

	void VillageQuestCompleted (string key, int amount)
	{
		if(!isActiveAndEnabled)
		{
			return;
		}
		Messenger.RemoveListener<string, int>("inventoryRelativeUpdate_" + "village_quest_count", VillageQuestCompleted);
		StartChapter ();
	}
}
