/*
 * Root of the balancing data, deserialized into dictionaries keyed by asset id or name.
 * Producable.GetRecursiveCost reads goods, and QuestManager reads global["quest_spawn_delay"].
 * Buildings are nested under two string keys before each BalancingBuilding.
 */
using System.Collections.Generic;
using UnityEngine.Events;

public class GlobalBalancing
{
    public Dictionary<string, BalancingAsset> asset_ids;
    public Dictionary<string, BalancingRange> global;
    public Dictionary<string, BalancingLevel> levels;
    public Dictionary<string, Dictionary<string, BalancingBuilding>> buildings;
    public Dictionary<string, Producable> all_events_and_goods;
    public Dictionary<string, Producable> goods;
    public Dictionary<string, Producable> events;
    public Dictionary<string, string>sprites;
    public Dictionary<int, Dictionary<int, int>> grid_extension;
	public Dictionary<string, Dictionary<string, ShopItemServerData>> shopitems;
}
