/*
 * Derives currency costs from values in the global balancing table on GameMaster.Instance. Hard
 * cost comes from production time plus the hard costs of ingredients, found recursively. Soft,
 * salvage and unlock costs are scaled from hard cost or the current level.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GermanTownHelper
{

    /// <summary>
    /// Cost of the good's production time plus the cost of each ingredient times its amount, cut
    /// at maxHard.
    /// </summary>
    public static int GetHardCostFromGood(Producable good)
    {
        //base hard cost derived from production time
        int hard = GetBoostCostForProduction(good.time);
        //upper limit of the hard cost range
        int maxHard = (int)GameMaster.Instance.Balancing.global["hard_cost_range"].max.Value;

        //check producables in "GIVE"
        List<BalancingRequirement> giveList;
        // Only goods with a "GIVE" action have ingredients; for other goods the cost comes from
        // time alone.
        if (good.actions.TryGetValue("GIVE", out giveList))
        {
            //for each ingredient add its hard costs
            foreach (var ingredient in giveList)
            {
                //cut
                if (hard > maxHard)
                {
                    // The cut is checked before each ingredient, so once the cap is passed, the
                    // remaining ingredients are not looked up.
                    hard = maxHard;
                    break;
                }

                Producable ingredientGood;
                if (GameMaster.Instance.Balancing.all_events_and_goods.TryGetValue(ingredient.reference, out ingredientGood))
                {
                    // Recurses into the ingredient's own cost, so nested ingredients count once
                    // per amount at each level.
                    hard += GetHardCostFromGood(ingredientGood) * ingredient.amount;
                }
                else
                {
                    Debug.LogError("Ingredient of " + good.asset_id + " (" + ingredient.reference + ") was not found in balancing goods!");
                }
            }
        }

        if (hard > maxHard) hard = maxHard;
        return hard;
    }

    /// <summary>
    /// Raises minutes to the balancing exponent, rounds up and clamps to the cost range. With 120 s
    /// and an exponent of 1.5, 2^1.5 ≈ 2.83 gives 3 before clamping.
    /// </summary>
    public static int GetBoostCostForProduction(int timeInSeconds)
    {
        //pow of time
        int hard = (int)System.Math.Ceiling(Mathf.Pow(timeInSeconds / 60f, GameMaster.Instance.Balancing.global["hard_cost_per_min"].min));

        int minHard = (int)GameMaster.Instance.Balancing.global["hard_cost_range"].min;
        int maxHard = (int)GameMaster.Instance.Balancing.global["hard_cost_range"].max.Value;

        //
        //cut values
        //
        if (hard < minHard) hard = minHard;
        else if (hard > maxHard) hard = maxHard;

        return hard;
    }

    //method to calculate salvage cost
    public static int GetSalvageCost(Producable p)
    {
        // Hard cost turned into soft currency, then scaled by the salvage multiplier, rounding up
        // once at the end.
        return Mathf.CeilToInt(GetHardCostFromGood(p)
            * GameMaster.Instance.Balancing.global["hard_to_soft_multiplier"].min
            * GameMaster.Instance.Balancing.global["salvage_cost_multiplier"].min);
    }

    public static int GetSoftFromHard(int hard)
    {
        return (int)System.Math.Ceiling(hard * GameMaster.Instance.Balancing.global["hard_to_soft_multiplier"].min);
    }

    public static int GetHardFromSoft(int soft)
    {
        // Never returns less than 2: soft 10 with a multiplier of 100 gives ceil(0.1) = 1, raised
        // to 2.
        return Mathf.Max(2, (int)System.Math.Ceiling(soft / GameMaster.Instance.Balancing.global["hard_to_soft_multiplier"].min));
    }

    public static int GetScaledProductionUnlockCosts()
    {
        var softDefault = (int)GameMaster.Instance.Balancing.global["automated_production_unlock_costs"].min;
        var multiplier = GameMaster.Instance.Balancing.global["automated_production_unlock_costs_multiplier"].min;

        // Grows linearly with the level: a default of 100, a multiplier of 0.1 and level 5 give
        // 100 × 1.5 = 150.
        return (int)Mathf.Ceil(softDefault * (1f + (multiplier * GameMaster.Instance.LevelManager.CurLvl)));
    }
}
