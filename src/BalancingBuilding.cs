/*
 * Holds one building's balancing definition from the balancing JSON and looks up its requirements
 * for each level. GetRequirements walks from the level to the action name to the requirement type,
 * logs a warning and returns null at the first missing key. GetRequirement filters that list by
 * reference. GetRequiredLevel reads the HAVE "lvl" requirement of the level 1 "build" action.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class BalancingBuilding
{
    public string Asset_id;
    public string title;
    public int dim_x;
    public int dim_z;
    //all the building types like: valle_tree | fortune_cookie | daily_spinner | treasurefield
    public string category;
    public int menu_sort_order;
    /// <summary>
    /// Keyed by upgrade level; GetRequiredLevel expects an entry for level 1.
    /// </summary>
    public Dictionary<int, BalancingBuildingLevel> levels;

    /// <summary>
    /// Returns the first requirement whose reference matches, or null when the list is missing or
    /// nothing matches; later duplicates with the same reference are never returned.
    /// </summary>
    public BalancingRequirement GetRequirement(int _level, string _action, string _type, string _reference)
    {
        List<BalancingRequirement> typeReqs = GetRequirements(_level,_action,_type);
        if (typeReqs != null)
        {
            return typeReqs.Where(o => o.reference == _reference).FirstOrDefault();
        }
        return null;
    }

    /// <summary>
    /// The player level needed to build is the amount of that requirement, e.g. {r:"lvl", a:5}
    /// gives 5; it is 0 when the requirement is absent, and a missing key also logs a warning from
    /// GetRequirements.
    /// </summary>
    public int GetRequiredLevel()
    {
        var requirement = GetRequirement(1, "build", "HAVE", "lvl");
        if(requirement != null)
        {
            return requirement.amount;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Null levels, actions or req dictionaries count as missing keys. The returned list is the one
    /// stored in the balancing data, so changing it changes that data.
    /// </summary>
    public List<BalancingRequirement> GetRequirements(int _level, string _action, string _type)
    {
        if (levels != null && levels.ContainsKey(_level))
        {
            var specifiedLevel = levels[_level];
            if(specifiedLevel.actions != null && specifiedLevel.actions.ContainsKey(_action))
            {
                var specifiedAction = specifiedLevel.actions[_action];
                if(specifiedAction.req != null && specifiedAction.req.ContainsKey(_type))
                {
                    return specifiedAction.req[_type];
                }
                else
                {
                    UnityEngine.Debug.LogWarning("Couldn't find requirement type " + _type + " for " + Asset_id + " at level " + _level);
                }
            }
            else
            {
                UnityEngine.Debug.LogWarning("Couldn't find action " + _action + " for " + Asset_id);
            }
        }
        else
        {
            UnityEngine.Debug.LogWarning("Couldn't find level " + _level + " for " + Asset_id);
        }

        return null;
    }
}
