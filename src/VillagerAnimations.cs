/*
 * Each time the villager is enabled, enters the VillagerState for the AnimationState set on it,
 * and skips the call when GetState returns null.
 */
using UnityEngine;
using UnityEngine.AI;

public class VillagerAnimations : Villager
{
    public State AnimationState = State.IDLE;

    protected override void OnEnable()
    {
        base.OnEnable();

        VillagerState targetState = VillagerState.GetState(AnimationState);

        if (targetState != null)
        {
            targetState.Enter(this);
        }
    }
}
