/*
 * Maps Villager.State values to shared VillagerState objects. On Enter they switch on the
 * villager's Animator parameter and prop assets, and on Exit they switch them off. GetState builds
 * each state object on first request and caches it in a static array indexed by the enum value.
 * Every villager therefore shares one instance per state, and these objects hold no per-villager
 * data. The default Enter sets a bool parameter and enables named props under the villager's two
 * asset anchors. Three states instead fire a trigger and do nothing on Exit.
 */
using UnityEngine;

public abstract class VillagerState
{
    /// <summary>
    /// Child names looked up under assetAnchor1, then under assetAnchor2.
    /// </summary>
    protected readonly string[] UsedAssets;
    public readonly string AnimatorParameter;
    
    /// <summary>
    /// Indexed by (int)state; states whose value is 20 or more cannot be cached and are rejected.
    /// </summary>
    private static VillagerState[] cachedStates = new VillagerState[20];
    
    protected VillagerState(string[] usedAssets, string animatorParameter)
    {
        UsedAssets = usedAssets;
        AnimatorParameter = animatorParameter;
    }

    public static VillagerState GetState(Villager.State state)
    {
        // Example: a state whose int value is 25 logs a warning and gets null here.
        if ((int) state >= cachedStates.Length)
        {
            Debug.LogWarning("Undefined villagerState " + state + ".");
            return null;
        }
        // The cached instance is reused; each state object is built only on the first request.
        if (cachedStates[(int)state] != null)
        {
            return cachedStates[(int)state];
        }
        switch (state)
        {
            
            case Villager.State.CELEBRATE:
                cachedStates[(int) state] = new CelebrateState();
                break;
            case Villager.State.GREET:
                cachedStates[(int) state] = new GreetState();
                break;
            
            case Villager.State.GREET_OTHERS:
                cachedStates[(int) state] = new GreetOthersState();
                break;
            case Villager.State.DANCE:
                cachedStates[(int) state] = new DanceState();
                break;
            case Villager.State.SCHUHPLATTLER:
                cachedStates[(int) state] = new SchuhplattlerState();
                break;
            case Villager.State.SITTING:
                cachedStates[(int) state] = new SittingState();
                break;
            case Villager.State.SCHUNKELN:
                cachedStates[(int) state] = new SchunkelnState();
                break;	
            case Villager.State.DRINKING:
                cachedStates[(int) state] = new DrinkingState();
                break;
            case Villager.State.DIRNDLDRAHN:
                cachedStates[(int) state] = new DirndldrahnState();
                break;
            case Villager.State.ACCORDION:
                cachedStates[(int) state] = new PlayingAccordionState();
                break;
            case Villager.State.PLAYING_TUBA:
                cachedStates[(int) state] = new PlayingTubaState();
                break;
            case Villager.State.HAT_THROWING:
                cachedStates[(int) state] = new HatThrowingState();
                break;
            case Villager.State.CARRYING_BASKET:
                cachedStates[(int) state] = new CarryingBasketState();
                break;	
            
            case Villager.State.DRINKWINE:
                cachedStates[(int) state] = new DrinkWineState();
                break;	
            case Villager.State.DRINKING02:
                cachedStates[(int) state] = new Drinking02State();
                break;	
            case Villager.State.SCYTHING:
                cachedStates[(int) state] = new ScythingState();
                break;	
            case Villager.State.CAROUSEL01:
                cachedStates[(int) state] = new Carousel01State();
                break;
            // Enum values with no case, such as IDLE or WALK, are never cached and warn on every
            // request.
            default:
                Debug.LogWarning("Undefined villagerState " + state + ".");
                return null;
        }
        return cachedStates[(int) state];
    }

    /// <summary>
    /// The bool stays true until Exit clears it for the same villager.
    /// </summary>
    public virtual void Enter(Villager villager)
    {
        EnableAssets(villager);
        villager.Animator.SetBool(AnimatorParameter, true);
    }

    /// <summary>
    /// Reverses Enter: clears the bool, then hides the props.
    /// </summary>
    public virtual void Exit(Villager villager)
    {
        villager.Animator.SetBool(AnimatorParameter, false);
        EnableAssets(villager, false);
    }

    /// <summary>
    /// Transform.Find looks up children by name or path under each anchor, not the whole hierarchy.
    /// </summary>
    protected void EnableAssets(Villager villager, bool enable = true)
    {
        foreach (var assetName in UsedAssets)
        {
            var asset = villager.assetAnchor1.Find(assetName);
            if (asset == null)
            {
                asset = villager.assetAnchor2.Find(assetName);
                if (asset == null)
                {
                    // Warns with the asset name and the state's parameter, then leaves the method.
                    Debug.LogWarning("Could not find villager asset \"" + assetName + "\" to enable/disable for state " + AnimatorParameter + ".");
                    return;
                }
            }
            asset.gameObject.SetActive(enable);
        }
    }
    
}


/// <summary>
/// Trigger state: an Animator trigger is consumed by its transition, so Enter skips the base bool
/// and props and Exit has nothing to undo.
/// </summary>
public class GreetState : VillagerState
{
    /// <summary>
    /// Empty asset list; the parameter name is used with SetTrigger, not SetBool.
    /// </summary>
    public GreetState() : base(new string[0], "ACTION_GREET")
    {
    }

    public override void Enter(Villager villager)
    {
        villager.Animator.SetTrigger(AnimatorParameter);
    }

    public override void Exit(Villager villager)
    {
        
    }
    
}

/// <summary>
/// Same trigger pattern as GreetState, with its own parameter.
/// </summary>
public class GreetOthersState : VillagerState
{
    public GreetOthersState() : base(new string[0], "ACTION_GREET_OTHERS")
    {
    }

    public override void Enter(Villager villager)
    {
        villager.Animator.SetTrigger(AnimatorParameter);
    }

    public override void Exit(Villager villager)
    {
        
    }
}

/// <summary>
/// Same trigger pattern as GreetState.
/// </summary>
public class CelebrateState : VillagerState
{
    public CelebrateState() : base(new string[0], "ACTION_CELEBRATE")
    {
    }

    public override void Enter(Villager villager)
    {
        villager.Animator.SetTrigger(AnimatorParameter);
    }

    public override void Exit(Villager villager)
    {
        
    }
}

/// <summary>
/// Bool-driven state with no props; uses the default Enter and Exit.
/// </summary>
public class SchuhplattlerState : VillagerState
{
    public SchuhplattlerState() : base(new string[0], "ACTION_SCHUHPLATTLER")
    {
    }
}

public class SittingState : VillagerState
{
    public SittingState() : base(new string[0], "ACTION_SITTING")
    {
    }
}

public class SchunkelnState : VillagerState
{
    public SchunkelnState() : base(new string[0], "ACTION_SCHUNKELN")
    {
    }
}

/// <summary>
/// Shows the wine bottle child while ACTION_DRINKWINE is true.
/// </summary>
public class DrinkWineState : VillagerState
{
    public DrinkWineState() : base(
        new[]
        {
            "mdl_VillagerAssets_winebottle_02"
        },
        "ACTION_DRINKWINE")
    {
    }
}

public class DanceState : VillagerState
{
    public DanceState() : base(new string[0], "ACTION_DANCE")
    {
    }
}

/// <summary>
/// DrinkingState and Drinking02State show the same beer mug child under different animator
/// parameters.
/// </summary>
public class DrinkingState : VillagerState
{
    public DrinkingState() : base(
        new[]
        {
            "mdl_VillagerAssets_beermug_03"
        },
        "ACTION_DRINKING")
    {
    }
}
	
public class Drinking02State : VillagerState
{
	public Drinking02State() : base(
		new[]
		{
			"mdl_VillagerAssets_beermug_03"
		},
		"ACTION_DRINKING02")
	{
	}
}

public class DirndldrahnState : VillagerState
{
    public DirndldrahnState() : base(new string[0], "ACTION_DIRNDLDRAHN")
    {
    }
}

public class PlayingAccordionState : VillagerState
{
    public PlayingAccordionState() : base(
        new[]
        {
            "mdl_VillagerAssets_accordeon_01"
        },
        "ACTION_ACCORDION")
    {
    }
}

/// <summary>
/// Asset names must match the child names exactly.
/// </summary>
public class PlayingTubaState : VillagerState
{
    public PlayingTubaState() : base(
        new[]
        {
            "mdl_VillageAssets_tuba_02"
        }, 
        "ACTION_TUBA")
    {
    }
}

public class HatThrowingState : VillagerState
{
    public HatThrowingState() : base(
        new[]
        {
            "mdl_VillageAsset_hat_02"
        },
        "ACTION_HATTHROWING")
    {
    }
}

public class CarryingBasketState : VillagerState
{
    /// <summary>
    /// Both basket children are enabled and disabled together.
    /// </summary>
    public CarryingBasketState() : base(
        new []
        {
            "mdl_VillageAssets_basket_03",
            "mdl_VillageAssets_basket_01"
        }, 
        "ACTION_CARRYBASKET")
    {
    }
}

public class ScythingState : VillagerState
{
    /// <summary>
    /// Shows the scythe child while ACTION_SCYTHING is true.
    /// </summary>
    public ScythingState() : base(
        new[]
        {
            "mdl_VillagerAssets_scythe"
        }, "ACTION_SCYTHING")
    {
    }
}

public class Carousel01State : VillagerState
{
    public Carousel01State() : base(new string[0], "ACTION_CAROUSEL01")
    {
    }
}
