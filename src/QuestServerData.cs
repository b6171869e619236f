using System.Collections.Generic;

[System.Serializable]
public class QuestServerData
{
    public int id;
    public string key;
    public string status;
    public string title;
    public string description;
    public string info; // used for special quests, extra information that may be used by the client
    public string category;
    /// <summary>
    /// Counts from 1; building-based quests show step current_stage - 1.
    /// </summary>
    public int current_stage;
    public string placed_asset_id; // used for village quests to determine which building the quest is attached to
    public bool is_repeatable;  
    /// <summary>
    /// Kept as a string; empty means the quest never expires, and it is parsed when scheduling.
    /// </summary>
    public string ending_at;
    public Dictionary<string, List<BalancingRequirement>> actions;
}
