/// <summary>
/// The names match the server's quest categories; QuestManager.HandleChanges walks them in this
/// order.
/// </summary>
public enum QuestCategory
{
    UNDEFINED,
    standard_quest,
    daily_quest,
    village_quest,
    seasonal_quest,
    neighbourhood_quest
}
