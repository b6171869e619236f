/*
 * When the building is claimed, spawns a row of villagers beside the residence and makes one of
 * them greet; nothing spawns if there is no villager_token earn requirement at the building's
 * level.
 */
using UnityEngine;
using UnityEngine.AI;

public class BuildingBehaviourResidence : BuildingBehaviour
{
    public override void OnInit(BuildingController b) {
        base.OnInit(b);
    }
        
    public override void OnClaim() {
        SpawnVillagers();
    }

    private void SpawnVillagers() {
        var villagerEarn = building.BalancingData.GetRequirement(building.Level, "build", "EARN", "villager_token");
        if (villagerEarn != null)
        {
            // Integer division after truncating the ratio to an int: 10 tokens at a ratio of 3
            // give 3 villagers. A ratio below 1 truncates to 0 and the division throws.
            int amountVillager = villagerEarn.amount / (int)GameMaster.Instance.Balancing.global["visible_villager_ratio"].min;
            // The int overload excludes its upper bound, so exactly one spawned villager greets;
            // with zero villagers the loop never runs.
            int greetingIndex = Random.Range(0, amountVillager);
            for(int i = 0 ; i < amountVillager; i++) {
                Vector3 spawnPos = transform.position + new Vector3(1.74f + i * 0.5f, 0, 0);
                VillagerController villager = GameMaster.Instance.VillagerManager.SpawnVillager(spawnPos);
                if(i == greetingIndex) {
                    villager.SetStartState(Villager.State.GREET);
                } else {
                    villager.SetStartStateIdleOrWalk();
                }
            }
        }
    }
}
