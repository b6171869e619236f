/*
 * Server change payload: quests grouped by category name, plus achievement updates.
 */
using System.Collections.Generic;

public class ChangesServerData
{
    public Dictionary<string, List<QuestServerData>> quest_list;
    public List<AchievementData> achievement_list;
}
