/*
 * Purchase response from the server: requirement lists grouped by action category.
 */
using System.Collections.Generic;

[System.Serializable]
public class PurchaseAnswerServerData
{
    public Dictionary<string, List<BalancingRequirement>> actions;
}
