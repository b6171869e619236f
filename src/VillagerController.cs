/*
 * Drives a villager through a loop of coroutine states. IDLE waits 5 to 10 seconds. WALK moves the
 * NavMeshAgent to a random point from VillagerManager. GREET, started by a tap, turns toward the
 * camera, plays the greet animation and broadcasts a male or female greet message. Each state ends
 * by calling SetState with the next one, so IDLE and WALK alternate and GREET returns to WALK.
 * SetState stops the tracked coroutine before starting another.
 */
using System;
using System.Collections;
using AOT;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AI;
using Debug = UnityEngine.Debug;

[RequireComponent(typeof(NavMeshAgent))]
[SelectionBase]
public class VillagerController : Villager
{
    /// <summary>
    /// Set before the new coroutine starts, so a coroutine that changes state synchronously leaves
    /// its own value here.
    /// </summary>
    public State currentState;
    private Coroutine currentCo;
    private NavMeshAgent navMeshAgent;
    public bool isMale = false;
    private ColliderHolddownHandler holdDownHandler;
    /// <summary>
    /// Seconds spent walking below 0.4 speed; reset at each walk start and whenever speed recovers.
    /// </summary>
    private float blockedSeconds;
    
    protected override void Awake()
    {
        base.Awake();
        navMeshAgent = GetComponent<NavMeshAgent>();
        navMeshAgent.enabled = true;
        holdDownHandler = GetComponent<ColliderHolddownHandler>();
        if (holdDownHandler != null)
        {
            // Taps trigger GREET from any state; dragging past the handler's threshold calls
            // ForceUnpress on it.
            holdDownHandler.NormalPress += Tapped;
            holdDownHandler.DragThresholdReached += holdDownHandler.ForceUnpress;
        }
        else
        {
            Debug.LogError("No HolddownHandler found for " + gameObject.name);
        }
    }

    public void SetStartState(State state)
    {
        SetState(state);
    }

    public void SetStartStateIdleOrWalk()
    {
        // Picks IDLE or WALK with Helper.FlipCoin.
        SetState(Helper.FlipCoin() ? State.IDLE : State.WALK);
    }

    private void Tapped()
    {
        SetState(State.GREET);
    }

    private void SetState(State newState)
    {
        currentState = newState;
        // Coroutines end by calling SetState, so the coroutine stopped here can be the caller
        // itself; each one does this only as its last step.
        if (currentCo != null)
        {
            StopCoroutine(currentCo);
        }
        switch (newState)
        {
            case State.IDLE:
                currentCo = StartCoroutine(StateIdleCo());
                break;
            case State.WALK:
                // A walk that ends before its first yield has already set IDLE and its coroutine.
                Coroutine walkCo = StartCoroutine(StateWalkCo());
                if (currentState == State.WALK)
                    currentCo = walkCo;
                break;
            case State.GREET:
                currentCo = StartCoroutine(StateGreetCo());
                break;
            default:
                break;
        }
    }

    IEnumerator StateIdleCo()
    {
        // Stopping keeps any path; the walk before idle has already reset its path, so the next
        // WALK plans a new one.
        navMeshAgent.isStopped = true;
        yield return new WaitForSeconds(UnityEngine.Random.Range(5f, 10f));
        SetState(State.WALK);
    }

    private IEnumerator StateWalkCo()
    {
        // Get position
        blockedSeconds = 0f;
        // A leftover path, for example from a walk interrupted by a greet (which only stops the
        // agent), is resumed rather than replaced.
        if (!navMeshAgent.hasPath)
        {
            // Waits one frame at a time until the manager exists.
            while (GameMaster.Instance.VillagerManager == null)
                yield return null;
            var targetPosition = GameMaster.Instance.VillagerManager.GetRandomGotoPositionWithOffset();
            // With float.MaxValue as range, the nearest NavMesh point anywhere is accepted; this
            // fails only if no NavMesh point is found.
            if (NavMesh.SamplePosition(targetPosition, out var hit, float.MaxValue, NavMesh.AllAreas))
            {
                navMeshAgent.SetDestination(hit.position);
                // SetDestination can compute the path asynchronously, so the walk waits until it
                // is finished and present before moving.
                while (navMeshAgent.pathPending)
                {
                    yield return null;
                }
                while (!navMeshAgent.hasPath)
                {
                    yield return null;
                }
                navMeshAgent.updateRotation = true;
                navMeshAgent.updatePosition = true;
            }
            else
            {
                Debug.LogWarning("Couldn't find navmesh position");
            }
        }
        navMeshAgent.isStopped = false;
        while (navMeshAgent.hasPath && navMeshAgent.remainingDistance > navMeshAgent.stoppingDistance)
        {
            var speed = navMeshAgent.velocity.magnitude;
            Animator.SetFloat("SPEED", speed);
            // Blocked check: staying below 0.4 speed for more than 2 seconds in a row ends the
            // walk early. Example: at 60 fps this takes about 121 slow frames in a row.
            if (speed < 0.4f)
            {
                blockedSeconds += Time.deltaTime;
                if (blockedSeconds > 2f)
                {
                    break;
                }
            }
            else
            {
                blockedSeconds = 0f;
            }
            yield return null;
        }
        // Clears the path so the next WALK picks a new destination.
        navMeshAgent.ResetPath();
        Animator.SetFloat("SPEED", 0f);
        SetState(State.IDLE);
    }
    
    private IEnumerator StateGreetCo()
    {
        navMeshAgent.isStopped = true;
        Animator.SetFloat("SPEED", 0f);
        // Turn towards camera
        var turnSpeed = 200f;
        var normalizedTurnTimer = 0f;
        var startRotation = transform.rotation;
        // Direction from the villager to the camera's Horizontal() position; Vector3.up keeps the
        // villager upright.
        var targetRotation = Quaternion.LookRotation((CachedSingleton<CameraController>.Instance.cam.transform.position.Horizontal() - transform.position), Vector3.up);
        var angle = Quaternion.Angle(startRotation, targetRotation);
        // Guarded because angle is a divisor below; at zero the loop is skipped.
        if (angle > 0)
        {
            while (normalizedTurnTimer < 1f)
            {
                // Turns at 200 degrees per second, so the turn lasts angle/200 seconds. Example:
                // 90 degrees takes 0.45 s, about 27 frames at 60 fps.
                normalizedTurnTimer += Time.deltaTime * turnSpeed / angle;
                transform.rotation = Quaternion.Slerp(startRotation, targetRotation, normalizedTurnTimer);
                yield return null;
            }
        }
        // Snaps exactly to the target once the timer passes 1, or at once when angle is zero.
        transform.rotation = targetRotation;
        // Greet
        Animator.SetTrigger("ACTION_GREET");
        Messenger.Broadcast(isMale ? "villagerGreetMale" : "villagerGreetFemale");
        yield return new WaitForSeconds(2.5f);
        // The path kept by isStopped, if any, is resumed by this WALK.
        SetState(State.WALK);
    }
}
