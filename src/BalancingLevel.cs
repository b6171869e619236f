using UnityEngine.Events;

// this class acts as the balancing model for levels and inherited rewards
[System.Serializable]
public class BalancingLevel
{
    public int level;
    public int xp_to_next_level;
    /// <summary>
    /// Total XP collected up to this level.
    /// </summary>
    public int xp_sum;
    public BalancingLevelEarn earn;
}
