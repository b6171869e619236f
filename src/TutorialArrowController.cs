/*
 * Moves one tutorial arrow onto a target UI element and shows one of three arrow variants there.
 * ShowArrow picks the variant for the requested type, hides every variant, re-parents this object
 * under the target and positions it from that variant's offsets. HideArrow moves the arrow back
 * under the GUI controller's transform and hides the variant last shown.
 */
using UnityEngine;

/// <summary>
/// Temporary arrow implementation
/// </summary>
public class TutorialArrowController  : MonoBehaviour {

    public TutorialArrowTypeController arrowTap;
    public TutorialArrowTypeController arrowSwipePlaceBuilding;
    public TutorialArrowTypeController arrowSwipeProduction;
 
    private TutorialArrowTypeController current;

    void Awake() {
        DisableArrows();
    }

    void DisableArrows() {
        arrowTap.gameObject.SetActive(false);
        arrowSwipePlaceBuilding.gameObject.SetActive(false);
        arrowSwipeProduction.gameObject.SetActive(false);
    }

    public void ShowArrow(RectTransform rectTransform, TutorialArrowType type) {
        switch (type) {
            case TutorialArrowType.TAP:
                current = arrowTap;
                break;
            case TutorialArrowType.SWIPE_PRODUCTION:
                current = arrowSwipeProduction;
                break;
            case TutorialArrowType.SWIPE_PLACE_BUILDING:
                current = arrowSwipePlaceBuilding;
                break;
        }
        // Every variant is hidden before the chosen one is switched on. If the type matches no
        // case, the variant picked by the previous call is reused.
        DisableArrows();
        // Passing false keeps local values, so the anchored position below is set inside the
        // target. Example: a 200×100 target with relative offset (0.5, 0.5) and absolute offset
        // (10, 0) gives (110, -50); the minus sign moves y downward.
        transform.SetParent(rectTransform, false);
        // Don't allow the arrow to "inherit" rotation
        transform.rotation = Quaternion.identity;
        (transform as RectTransform).anchoredPosition = new Vector2(rectTransform.rect.width * current.relativeOffset.x + current.absoluteOffset.x, - rectTransform.rect.height * current.relativeOffset.y + current.absoluteOffset.y);
      current.gameObject.SetActive(true);
    }

    public void HideArrow() {
        transform.SetParent(GUIController.Instance.transform, false);
        current.gameObject.SetActive(false);
    }
}
