using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A very basic all encompassing class for all unique user interface frames, all capable of showing and hiding access
/// </summary>
[SelectionBase]
public class GUIFrame : MonoBehaviour {
	/// <summary>
	/// Main canvas group of the frame, used for showing and hiding
	/// </summary>
	public CanvasGroup CanvasGroup { get; private set; }
	/// <summary>
	/// Set to modify GUI behaviour at start, if the frame will be showing or hidden
	/// </summary>
	public bool showAtStart;

	public List<Animator> animators;
	
	/// <summary>
	/// Gets a value indicating whether this instance is shown.
	/// This is set in cod and should not be used as a frame condition
	/// </summary>
	/// <value><c>true</c> if this instance is shown; otherwise, <c>false</c>.</value>
	public bool IsShown { 
		get {
			return _isShown;
		}
		private set {
			_isShown = value;
		}
	}
	/// <summary>
	/// Starts true so the first HideInstant in Start actually runs its hide steps.
	/// </summary>
	bool _isShown = true;

	ScrollRect[] scrolls;
	Vector2 scrollResetPosition;

	public virtual void Awake() {
		scrollResetPosition = new Vector2(0, 1);
		CanvasGroup = GetComponentInChildren<CanvasGroup>(true);
		scrolls = GetComponentsInChildren<ScrollRect>(true);
	}

	public bool IsAnimationPlaying() {
		if(animators != null && animators.Count > 0) {
			foreach (Animator a in animators) {
				// Counts as playing while the state is under one full cycle and not in a
				// transition; null entries are not skipped here.
				if(a.GetCurrentAnimatorStateInfo(0).normalizedTime < 1 && !a.IsInTransition(0)) {
					return true;
				}
			}
		}
		return false;
	}

	public virtual void Start() {

		if(GameMaster.Instance != null && GameMaster.Instance.LocaManager.IsLocaLoaded) {
			Localize();
		}
		// Registers for later loads as well, since loca may arrive after Start.
		Messenger.AddListener("locaLoaded",OnLocaLoaded);

		if(CanvasGroup != null) {
			RectTransform r = CanvasGroup.GetComponent<RectTransform>();
			Vector2 zero = new Vector2(0f,0f);
			// Stretches the canvas group to fill its parent exactly.
			r.offsetMin = zero;
			r.offsetMax = zero;
		} else {
			Debug.LogError("No Canvas Group found in children of "+gameObject.name);
		}
		if(showAtStart)
			Show();
		else
			HideInstant();
	}

	private void OnLocaLoaded() {
		Localize();
	}

	public virtual void Localize() {
		GameMaster.Instance.LocaManager.LocaliseObject(gameObject);
	}

	/// <summary>
	/// Occurs when shown.
	/// </summary>
	public event Action OnFrameShow;
	/// <summary>
	/// Occurs when hidden.
	/// </summary>
	public event Action OnFrameHide;
	
	/// <summary>
	/// Shows the frame via CanvasGroup
	/// </summary>
	public virtual void Show() {
		if(!IsShown) {
			IsShown = true;
			if(OnFrameShow != null) {
				OnFrameShow();
			}
			// Activated before the SHOW flag is set so animators run from an active object.
			CanvasGroup.gameObject.SetActive(true);
			CanvasGroup.interactable = true;
			
			//reset animators
			foreach (Animator a in animators) {
				if(a.isInitialized) {
					a.SetBool("SHOW", true);
				}
			}

			if (scrolls != null) { 
				// Scroll reset is tied to the first animator only; with no animators scroll
				// positions are not reset.
				if(animators!=null && animators.Count>0)
					StartCoroutine(EnableScrollsDelayed(animators[0]));
			}
		}
	}

	/// <summary>
	/// Toggles the frame between hidden/shown state.
	/// </summary>
	public virtual void ToggleShowHide() {
		if(IsShown) {
			Hide();
		} else {
			Show();
		}
	}

	/// <summary>
	/// Hides the frame instantly via CanvasGroup.
	/// </summary>
	public virtual void HideInstant() {
		if(IsShown) {
			IsShown = false;
			if(OnFrameHide != null) {
				OnFrameHide();
			}
			if(animators != null) {
				foreach (Animator a in animators) {
					if (a!=null) {
						a.SetBool("SHOW", false);
					}
				}
			}
			if (CanvasGroup != null) {
				CanvasGroup.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Hides the frame via CanvasGroup.
	/// </summary>
	public virtual void Hide() {
		if(IsShown) {
			IsShown = false;
			if(OnFrameHide != null) {
				OnFrameHide();
			}

			bool firstAnimatingAnimator = false;
			if(animators!=null&&animators.Count>0) {
				foreach (Animator a in animators) {
					if(a.isInitialized) {
						a.SetBool("SHOW", false);
						if(!firstAnimatingAnimator) {
							// Only the first initialized animator drives the delayed disable;
							// others just get SHOW false.
							StartCoroutine(DisableCanvasGroupDelayed(a));
							firstAnimatingAnimator=true;
						}
					}
				}
			}
			// With a close animation playing, DisableCanvasGroupDelayed deactivates the object once it ends.
			if(CanvasGroup != null && !firstAnimatingAnimator) {
				CanvasGroup.gameObject.SetActive(false);
			}
		}
	}

	IEnumerator DisableCanvasGroupDelayed(Animator a) {
		CanvasGroup.interactable = false;
		var closedStateReached = false;
		var stillWantToClose = true;
		while(!closedStateReached && stillWantToClose) {
			if (CanvasGroup.gameObject.activeSelf) {
				if (!a.IsInTransition(0))
					closedStateReached = a.GetCurrentAnimatorStateInfo(0).IsName("CLOSED");
				// Stops waiting if the frame was shown again meanwhile, so a reopen is not closed
				// by this coroutine.
				stillWantToClose = !a.GetBool("SHOW");
			}
			// Keeps polling every frame until the CLOSED state is reached or showing is requested
			// again.
			yield return new WaitForEndOfFrame();
		}
		if(stillWantToClose) {
			CanvasGroup.gameObject.SetActive(false);
		}
	}

	IEnumerator EnableScrollsDelayed(Animator a) {
		var showStateReached = false;
		var stillWantToShow = true;
		// Holds scrolls at the top, (0, 1), until the open state is reached or the frame hides again.
		while(!showStateReached && stillWantToShow) {
			foreach (ScrollRect s in scrolls) {
				s.normalizedPosition = scrollResetPosition;
			}
			if (!a.IsInTransition(0))
				showStateReached = a.GetCurrentAnimatorStateInfo(0).IsName("OPEN");
			stillWantToShow = a.GetBool("SHOW");
			yield return new WaitForEndOfFrame();
		}
	}
}

/// <summary>
/// Specialized GUI frame for frames displaying that the game is in a special state (pause, game over...)
/// </summary>
public class GUIFrameDim : GUIFrame {
	/// <summary>
	/// Make this frame be recognized by the GUI
	/// </summary>
	public void InjectToGUI() {
		Singleton<GUIController>.Instance.InjectDimFrame(this);
	}
}
