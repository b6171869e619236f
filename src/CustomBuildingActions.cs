/*
 * Maps a building asset ID to the BuildingBehaviour subclass that handles it. GetCustomAction
 * returns null for IDs not in the table, and matching is exact and case-sensitive.
 */
using System;
using System.Collections.Generic;

public static class CustomBuildingActions
{
    private static Dictionary<string, Type> customActions = new Dictionary<string, Type>()
    {
        { "residence", typeof(BuildingBehaviourResidence) },
        { "town_hall", typeof(BuildingBehaviourTownhall) },
        { "village_square", typeof(BuildingBehaviourVillageSquare) }
    };

    public static Type GetCustomAction(string assetID)
    {
        if(customActions.ContainsKey(assetID))
        {
            return customActions[assetID];
        }
        return null;
    }
}
