/*
 * Per-level building balancing data: actions by name and an optional slot count.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

[System.Serializable]
public class BalancingBuildingLevel
{
    public Dictionary<string, BalancingAction> actions = null;
    public int? slots = -1; // optional (-1=none)
}
