/*
 * Expansion balancing entry: asset id, level, and requirement lists grouped by action category.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class BalancingExpansion
{
    public string asset_id;
    public int level;
    public Dictionary<string, List<BalancingRequirement>> actions;
}
