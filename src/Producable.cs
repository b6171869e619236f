using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.Events;

// This class acts as a Model for production actions for goods or events

[Serializable]
public class Producable : IComparable
{
    public string asset_id; //This is the identifying and resource string of a event or good
    public string category; // This is needed for the sprite collection serialization process in balancing
    public int time; // duration in seconds
    public int level; // indicates the level when unlocked (not used)
    
    //"GET" / "USE" / "PRODUCE"
    public Dictionary<string, List<BalancingRequirement>> actions = null;

    /// <summary>
    /// Sorts by production time, shortest first. A non-Producable argument throws
    /// NullReferenceException.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (obj == null)
        {
            return 1;
        }

        Producable other = obj as Producable;
        if (other.time < time)
        {
            return 1;    
        }
        if(other.time > time)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Total time including the time of every "GIVE" input, each multiplied by its amount. Example:
    /// 10s needing 2 of a 5s good gives 20. Appends the breakdown to sb and never stops if goods
    /// form a cycle.
    /// </summary>
    public int GetRecursiveCost(StringBuilder sb)
    {
        int result = time;
        sb.Append(string.Format("\"{0}\": {1}", asset_id, time));
        foreach (var action in actions)
        {
            if (action.Key == "GIVE")
            {
                foreach (var item in action.Value)
                {
                    var producable = GameMaster.Instance.Balancing.goods[item.reference];
                    sb.Append(string.Format(" + {0}x", item.amount));
                    result += item.amount * producable.GetRecursiveCost(sb);
                }
            }
        }

        return result;
    }

    public bool CheckGiveRequirements()
    {
        // With no "GIVE" inputs there is nothing to check.
        if (actions.ContainsKey("GIVE"))
        {
            var items = actions["GIVE"];
            return GameMaster.Instance.Inventory.CheckGiveRequirements(items);
        }
        return true;
    }
}
