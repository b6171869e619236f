/// <summary>
/// A building unlock entry with its asset id, stage and category.
/// </summary>
[System.Serializable]
public class BalancingBuildingUnlock
{
    public string asset_id;
    public int stage;
    public string category;
}
