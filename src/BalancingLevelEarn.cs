/*
 * What reaching a level grants: items, tokens, and unlocked goods, events and buildings.
 */
using UnityEngine;

public class BalancingLevelEarn
{
    public BalancingRequirement[] item;
    public BalancingRequirement[] token;
    public string[] unlocked_goods;
    public string[] unlocked_events;
    public BalancingBuildingUnlock[] unlocked_buildings;
}
