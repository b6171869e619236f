/*
 * Wraps a nested list of lottery items, each a list of action maps keyed by EARN and GIVE, and
 * reads rewards and costs from it. Most queries read only the first item and its first action map.
 * GetFirstItem can remove that item so that the next one becomes first. LotteryServerDataNew holds
 * a single item's actions as one map.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Lottery
{
    class LotteryServerData
    {
        List<List<Dictionary<string, List<BalancingRequirement>>>> goodsAndCosts;
        public LotteryServerData(List<List<Dictionary<string, List<BalancingRequirement>>>> actions)
        {
            this.goodsAndCosts = actions;
        }

        public int GetItemCount()
        {
            return goodsAndCosts.Count;
        }
        /// <summary>
        /// Returns only the first EARN entry of the first item; more than one is logged as an
        /// error, and the rest are ignored.
        /// </summary>
        public BalancingRequirement GetFirstItem(bool RemoveIt)
        {
            List<Dictionary<string, List<BalancingRequirement>>> item = goodsAndCosts[0];

            if (RemoveIt)
            {
                // The item is removed from the list, but the local reference still holds its data
                // for the read below.
                goodsAndCosts.Remove(item);
            }

            List<BalancingRequirement> rewards = item[0]["EARN"];

            if (rewards.Count > 1)
            {
                Debug.LogError("The Lottery Item has more than 1 reward(EARN) attached to it!");
            }

            return rewards[0];
        }

        /// <summary>
        /// Flattens the EARN entries of every action map of every item, in order.
        /// </summary>
        public List<BalancingRequirement> GetGoods()
        {
            List<BalancingRequirement> goods = new List<BalancingRequirement>();
            foreach (var item in goodsAndCosts)
            {
                foreach (Dictionary<string, List<BalancingRequirement>> itemActions in item)
                {
                    List<BalancingRequirement> rewards = itemActions["EARN"];
                    goods.AddRange(rewards);
                }
            }
            return goods;
        }

        public List<BalancingRequirement> GetCostOfNext()
        {
            return goodsAndCosts[0][0]["GIVE"];
        }

        /// <summary>
        /// Logs an error when the next cost is not hard currency, but still returns its first
        /// amount.
        /// </summary>
        public int GetCostOfNextHC()
        {
            List<BalancingRequirement> cost = GetCostOfNext();
            if (cost[0].reference != "hard")
            {
                Debug.LogError("Cost of Next Lottery item was not hard currency");
            }
            return cost[0].amount;
        }
        /// <summary>
        /// Searches the EARN entries of all items in order and returns the first matching amount,
        /// or -1 when none matches.
        /// </summary>
        public int FindEarnAmountByName(string name)
        {
            foreach (List<Dictionary<string, List<BalancingRequirement>>> item in this.goodsAndCosts)
            {
                foreach (var itemActions in item)
                {
                    List<BalancingRequirement> values = itemActions["EARN"];
					foreach (var value in values)
					{
                        if (value.reference == name)
                        {
							return value.amount;
                        }
					}
                }
            }
            return -1;
        }
    }
    class LotteryServerDataNew
    {
        public Dictionary<string, List<BalancingRequirement>> actions;
    }
}
