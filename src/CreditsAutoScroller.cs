/*
 * Scrolls a ScrollRect downward on its own and pauses while the user drags it. A drag start stops
 * the running coroutine and a drag end starts a new one. That coroutine waits for the drag's
 * leftover velocity to fade, then lowers the vertical position each frame until it reaches the
 * bottom.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class CreditsAutoScroller : MonoBehaviour, IEndDragHandler, IBeginDragHandler {

	Coroutine scrollCoroutine;
	ScrollRect scrollRect;

	// Should Rise in end of animation
	public AnimationCurve autoScrollAccelleration;
	public float speed = 1f;

	private void Awake() {
		scrollRect = GetComponent<ScrollRect>();
	}

	public void ResetScroll(bool startOnTop = true) {
		scrollRect.verticalNormalizedPosition = 1;
	}

	public void StartAutoScroll() {
		scrollCoroutine = StartCoroutine(ScrollCo());
	}

	public void StopAutoScroll() {
		if(scrollCoroutine!= null)
			StopCoroutine(scrollCoroutine);
	}

	IEnumerator ScrollCo() {
		// Moving the position while inertia remains would fight the ScrollRect's own motion.
		while(this.scrollRect.velocity.magnitude > 0.001d) {
			yield return true;
		}
		float timer = 0f;
		while(true) {
			timer += Time.deltaTime;
			// Step equals frame time times speed times the curve at elapsed time; e.g. 0.02 s,
			// speed 1 and curve 0.5 lower the position by 0.01 of the full range.
			this.scrollRect.verticalNormalizedPosition -= Time.deltaTime * speed * autoScrollAccelleration.Evaluate(timer);
			if(this.scrollRect.verticalNormalizedPosition <= 0f) {
				break;
			}
			yield return null;
		}
	}

	void IBeginDragHandler.OnBeginDrag(PointerEventData eventData) {
		StopAutoScroll();
	}

	void IEndDragHandler.OnEndDrag(PointerEventData eventData) {
		StartAutoScroll();
	}
}
