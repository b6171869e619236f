/*
 * Achievement record with an id, key, stage and requirement lists grouped by action category; -1
 * and "UNDEFINED" are the defaults for unset values.
 */
using System.Collections.Generic;

public class AchievementData
{
    public int id = -1;
    public string key = "UNDEFINED";
    public int stage = 0;

    //"GET" / "HAVE" / "USE" / "PRODUCE"
    public Dictionary<string, List<BalancingRequirement>> actions = null;
}
