/*
 * Shop item from the server: its asset id and requirement lists grouped by category.
 */
using System.Collections.Generic;

[System.Serializable]
public class ShopItemServerData
{
    public string asset_id;
    public Dictionary<string, List<BalancingRequirement>> req;
}
