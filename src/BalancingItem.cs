//this class is the representation of the currency items, listed in the json within '"items":[{x},{y},{z]}'
[System.Serializable]
public class BalancingItem
{
    public string asset_id; // references the reward currency
    /// <summary>
    /// Amount of the currency given.
    /// </summary>
    public int amount; // sets the amount of given currency
    public bool is_visible_ingame;
}
