/*
 * Plays a scripted vertical scroll of a ScrollRect along an animation curve and stops it as soon
 * as the user starts dragging.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ProductionGoodsAutoScroller : MonoBehaviour, IBeginDragHandler {
    Coroutine scrollCoroutine;
    ScrollRect scrollRect;
    float duration;
    
    public AnimationCurve autoScrollCurve;

    void Awake() {
        scrollRect = GetComponent<ScrollRect>();
        // Needs at least one key on the curve; its time axis is seconds and its value is the
        // normalized position, where 1 is top and 0 is bottom.
        duration = autoScrollCurve[autoScrollCurve.length - 1].time;
    }

    public void ResetScroll(bool startOnTop = true) {
        // Jumps to the curve's start value, the first position of the auto scroll.
        scrollRect.verticalNormalizedPosition = autoScrollCurve.Evaluate(0);
    }

    public void StartAutoScroll() {
        StopAutoScroll();
        scrollCoroutine = StartCoroutine(ScrollCo());
    }

    public void StopAutoScroll() {
        if (scrollCoroutine != null) {
            StopCoroutine(scrollCoroutine);
        }
    }

    IEnumerator ScrollCo() {
        // Wait for players not scrolling anymore
        while (scrollRect.velocity.magnitude > 0.001) {
            yield return true;
        }

        // Evaluate our curve to get the scroll percentage based on time
        var timer = 0f;
        while (true) {
            timer += Time.deltaTime;
            scrollRect.verticalNormalizedPosition = autoScrollCurve.Evaluate(timer);
            // The position is set before the check, so the last frame lands on the curve's value
            // at the final key time.
            if (timer >= duration) {
                break;
            }
            yield return null;
        }
    }

    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData) {
        StopAutoScroll();
    }
}
