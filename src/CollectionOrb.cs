/*
 * Flies a currency or XP icon from its spawn point to the matching HUD anchor along a curved
 * tween, credits the reward only on arrival, then destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectionOrb : MonoBehaviour {
    
    private Image image;
    private BalancingRequirement earnRequirement;

    /// <summary>
    /// Flight time in seconds; CubicIn starts slowly and accelerates into the anchor.
    /// </summary>
    public float AnimationTime = 0.7f;
    public GoEaseType EaseType = GoEaseType.CubicIn;

    void Awake() {
        image = GetComponent<Image>();
    }

    public void Collect(BalancingRequirement earnRequirement) {

        this.earnRequirement = earnRequirement;

        Vector3 targetPosition;
        switch (earnRequirement.reference) {
            // Any other reference logs a warning and returns before the sprite, tween or reward
            // are set up.
            default:
                Debug.LogWarning("No collection orb defined for \"" + earnRequirement.reference + "\".");
                return;
            case "soft":
                targetPosition = Singleton<GUIController>.Instance.anchorSoftCollection.position;
                break;
            case "xp":
                targetPosition = Singleton<GUIController>.Instance.anchorXPCollection.position;
                break;
            case "hard":
                targetPosition = Singleton<GUIController>.Instance.anchorHardCollection.position;
                break;
        }

        image.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + earnRequirement.reference);

        AbstractGoTween animation = ItemAnimator.CreateCurvedAnimation(gameObject, targetPosition, AnimationTime, EaseType);
        animation.setOnCompleteHandler(CollectAnimationFinished);
        animation.play();
    }

    void CollectAnimationFinished(AbstractGoTween animation) {
        // Crediting happens here, so the displayed total changes only when the orb lands.
        GameMaster.Instance.Inventory.ExecuteRequirement(earnRequirement, false);
        Destroy(gameObject);
    }
}
