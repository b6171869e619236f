/*
 * Fills a quest info window's title and description from a quest, using fixed localized texts for
 * daily quests, and keeps the quest until the window is hidden.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GUIFrameWindowQuestInfo : GUIFrameWindow
{
	public Text Description;
	public Image Icon;

	protected QuestController curQuest;

	public virtual void Show(QuestController quest)
	{
		if (quest.category == QuestCategory.daily_quest)
		{
			// The chained assignment also writes the localized header into the quest's server data
			// title.
			title.text = quest.ServerData.title = GameMaster.Instance.LocaManager.GetLocalisedString("#standard_quest.stquest_daily_quest_header");
			Description.text = GameMaster.Instance.LocaManager.GetLocalisedString("#standard_quest.stquest_daily_quest_description");
		}
		else
		{
			if (title != null)
			{
				title.text = quest.ServerData.title;
			}
			Description.text = quest.ServerData.description;
		}

		curQuest = quest;
		base.Show();
	}

	public override void Hide()
	{
		curQuest = null;

		base.Hide();
	}
}
