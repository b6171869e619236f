/*
 * Base villager component that caches its Animator on Awake and, on Start, randomises which face
 * gear and head gear children are shown. stateToAnimParameter gives the animator parameter for
 * each State, indexed by the enum's int value.
 */
using UnityEngine;
using UnityEngine.AI;

public class Villager : CachedMonoBehaviour
{
    /// <summary>
    /// The numeric order matters: stateToAnimParameter is indexed by these values, so a new state
    /// must be added at the same position in both.
    /// </summary>
    public enum State {
        NONE,
        IDLE,
        WALK,
        GREET,
        CELEBRATE,
        DANCE,
        SCHUHPLATTLER,
        SITTING,
        DRINKING,
        DIRNDLDRAHN,
        ACCORDION,
        PLAYING_TUBA,
        HAT_THROWING,
        CARRYING_BASKET,
        SCHUNKELN,
        GREET_OTHERS,
        DRINKWINE,
        DRINKING02,
        SCYTHING,
        CAROUSEL01
    }

    public Animator Animator { get; private set; }

    /// <summary>
    ///  Anchors should be childs of the villager
    /// </summary>
    public Transform headgearAnchor, facegearAnchor, assetAnchor1, assetAnchor2;

    protected static readonly string[] stateToAnimParameter = new[] {
        null,                       //NONE = 0
        null,                       //IDLE = 1
        null,                       //WALK = 2
        "ACTION_GREET",             //GREET = 3
        "ACTION_CELEBRATE",         //CELEBRATE = 4
        "ACTION_DANCE",             //DANCE = 5
        "ACTION_SCHUHPLATTLER",     //SCHUHPLATTLER = 6
        "ACTION_SITTING",           //SITTING = 7
        "ACTION_DRINKING",          //DRINKING = 8
        "ACTION_DIRNDLDRAHN",       //DIRNDLDRAHN = 9
        "ACTION_ACCORDION",         //ACCORDION = 10
        "ACTION_TUBA",              //PLAYING_TUBA = 11
        "ACTION_HATTHROWING",       //HAT_THROWING = 12
        "ACTION_CARRYBASKET",       //CARRYING_BASKET = 13
        "ACTION_SCHUNKELN",         //SCHUNKELN = 14
        "ACTION_GREET_OTHERS",      //GREET_OTHERS = 15
        "ACTION_DRINKWINE",         //DRINKWINE = 16
        "ACTION_DRINKING02",        //DRINKING02 = 17
        "ACTION_SCYTHING",          //SCYTHING = 18
        "ACTION_CAROUSEL01"         //CAROUSEL01 = 19 
    };
    #region General Methods

    protected override void Awake()
    {
        base.Awake();
        // Cached once here; it is null if the GameObject has no Animator component.
        Animator = GetComponent<Animator>();
    }

    protected virtual void Start()
    {
        SetupVisualAppearance();
    }

    protected virtual void SetupVisualAppearance()
    {
        // face mask / gear
        if (facegearAnchor != null && facegearAnchor.transform.childCount > 0) {
            // Iterates direct children; each face gear item is set active or inactive on its own
            // by the result of Helper.FlipCoin.
            foreach (Transform child in facegearAnchor) {
                if (child == facegearAnchor) {
                    continue;
                }

                child.gameObject.SetActive(Helper.FlipCoin());
            }
        }
        // head gear
        if (headgearAnchor != null && headgearAnchor.transform.childCount > 0)
        {
            // Hides all head gear first, so exactly one piece stays visible afterwards.
            foreach (Transform child in headgearAnchor)
            {
                child.gameObject.SetActive(false);
            }
            // The int overload of Random.Range excludes its upper bound, so with 3 children the
            // index is 0, 1 or 2.
            headgearAnchor.GetChild(Random.Range(0, headgearAnchor.childCount)).gameObject.SetActive(true);
        }
    }
    #endregion
}
