/*
 * Starts a tutorial chapter when a village quest appears. The chapter counts as done if any
 * village quest was ever counted, or if the first village quest in the current quests is no longer
 * fresh. CheckCompletion stores that quest, and ListenForStart relies on this, so it must run
 * after CheckCompletion, as StartStep does.
 */
using UnityEngine;

public class TutorialChapterVillageQuest : TutorialChapter {

	private QuestControllerVillage villageQuest;

	protected override bool CheckCompletion ()
	{
		// Reset on each check so that a stale quest from an earlier call cannot skip the listener.
		villageQuest = null;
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
					villageQuest = vq;
					if(vq.NotificationState != NotificationState.fresh)
					{
						return true;
					}
					// Only the first village quest found in enumeration order is considered.
					break;
				}
			}
		}
		return false;
	}

	protected override void ListenForStart ()
	{
		// No village quest exists yet, so the chapter waits for the category's questAdded message.
		if(villageQuest == null)
		{
			Messenger.AddListener<QuestController>("questAdded" + QuestCategory.village_quest, VillageQuestAdded);
		}
		else
		{
			StartChapter();
		}
	}

	void VillageQuestAdded (QuestController quest)
	{
		if(!isActiveAndEnabled)
		{
			return;
		}
		Messenger.RemoveListener<QuestController>("questAdded" + QuestCategory.village_quest, VillageQuestAdded);
		StartChapter ();
	}
}
