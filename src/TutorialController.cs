/*
 * Runs a tutorial. StartTutorial walks this object's child hierarchy and starts each
 * TutorialChapter it finds. Steps are queued through EnqueueStep, and each step's completion calls
 * StartNextStep, which starts the next queued step or, once the queue is empty, ends the chapter.
 * While steps run, UI controls are switched off and recorded in a temporary list so that
 * EndTutorialChapter can switch them back on, and AlwaysEnabledButtons stay interactive
 * throughout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour
{
	/// <summary>
	/// Created only by StartTutorial, so EnqueueStep, StartNextStep and EndTutorialChapter need it
	/// to have run first.
	/// </summary>
	private Queue<TutorialStep> tutorialSteps;
	public bool Started { get; private set; }

	public TutorialArrowController tutorialArrow;
	public MayorController MayorController;

	public List<Selectable> AlwaysEnabledButtons = new List<Selectable>();
	/// <summary>
	/// Controls that this class switched off, kept free of duplicates, so that EnableAllSelectables
	/// restores only these.
	/// </summary>
	private List<Selectable> tempDisabledSelectables = new List<Selectable>();

	public void Awake()
	{
		if (GameMaster.Instance != null)
		{
			GameMaster.Instance.TutorialController = this;
		}
	}

	public void StartTutorial()
	{
		// A second call does nothing, so the chapters are not started twice.
		if (Started)
		{
			return;
		}
		tutorialSteps = new Queue<TutorialStep>();

		StartTutorialChapters(transform);
		Started = true;
	}

	private void StartTutorialChapters(Transform parent, bool includeInactive = false)
	{
		foreach (Transform child in parent)
		{
			// Inactive children and their subtrees are skipped, and the recursive call uses the
			// default, so includeInactive only affects the top level.
			if (!child.gameObject.activeInHierarchy && !includeInactive)
			{
				continue;
			}
			var chapter = child.GetComponent<TutorialChapter>();
			// A child with no chapter is searched deeper, while a child that has one is started
			// and its children are not searched.
			if (chapter == null)
			{
				StartTutorialChapters(child);
			}
			else
			{
				chapter.master = this;
				chapter.StartStep();
			}
		}
	}

	public void EnqueueStep(TutorialStep step)
	{
		step.master = this;
		// When this step completes, the next queued step starts or the chapter ends.
		step.StepCompleted.AddListener(StartNextStep);
		tutorialSteps.Enqueue(step);
	}

	public void SetSelectableSolo(Selectable solo)
	{
		DisableAllSelectables();
		EnableSelectable(solo);
	}

	public void DisableAllSelectables()
	{
		// The debug console is hidden during the scan so that its controls are not recorded, then
		// shown again.
		if (Debug.isDebugBuild && Console.Instance != null)
			Console.Instance.gameObject.SetActive(false);
		// These are switched off first so the scan below, which records only interactable
		// controls, skips them; they are then switched back on and never enter the list.
		foreach (var selectable in AlwaysEnabledButtons)
		{
			if (selectable != null)
			{
				selectable.interactable = false;
			}
		}
		foreach (var selectable in Selectable.allSelectables)
		{
			// Controls that were already off are not recorded, so they stay off after
			// EnableAllSelectables.
			if (selectable.interactable)
			{
				selectable.interactable = false;
				if (!tempDisabledSelectables.Contains(selectable))
				{
					tempDisabledSelectables.Add(selectable);
				}
			}
		}

		foreach (var selectable in AlwaysEnabledButtons)
		{
			if (selectable != null)
			{
				selectable.interactable = true;
			}
		}

		if (Debug.isDebugBuild && Console.Instance != null)
			Console.Instance.gameObject.SetActive(true);
	}

	public void EnableAllSelectables()
	{
		foreach (var selectable in tempDisabledSelectables)
		{
			// Entries reported destroyed are skipped, but they are still cleared along with the
			// rest.
			if (!selectable.IsDestroyed())
			{
				selectable.interactable = true;
			}
		}
		tempDisabledSelectables.Clear();
	}

	public void EnableCameraMovement(bool enable)
	{
		CameraController.Instance.IsMoveable = enable;
	}

	public void EnableBuilding(string assetID)
	{
		EnableBuilding(assetID, true);
	}

	public void DisableBuilding(string assetID)
	{
		EnableBuilding(assetID, false);
	}

	public void EnableBuilding(string assetID, bool enable)
	{
		// Only the first building with this asset id is affected.
		var building = GameMaster.Instance.BuildingManager.FindFirstBuildingWithAssetID(assetID);
		if (building == null)
		{
			Debug.LogError("Could not find building with asset id \"" + assetID + "\" to be highlighted.");
			return;
		}
		EnableBuilding(building, enable);
	}

	public void DisableSelectable(Selectable selectable)
	{
		if (selectable.interactable)
		{
			selectable.interactable = false;
			if (!tempDisabledSelectables.Contains(selectable))
				tempDisabledSelectables.Add(selectable);
		}
	}
	public void EnableSelectable(Selectable selectable)
	{
		// A null control is ignored, and an enabled one leaves the list so that later restores
		// skip it.
		if (selectable != null)
		{
			selectable.interactable = true;
			if (tempDisabledSelectables.Contains(selectable))
				tempDisabledSelectables.Remove(selectable);
		}
	}

	public void EnableBuilding(BuildingController building, bool enable)
	{
		// Throws if building is null; re-enabling a handler that is not in the list leaves the
		// list unchanged.
		building.HoldDownHandler.interactable = enable;
		if (enable)
		{
			tempDisabledSelectables.Remove(building.HoldDownHandler);
		}
		else
		{
			if (!tempDisabledSelectables.Contains(building.HoldDownHandler))
				tempDisabledSelectables.Add(building.HoldDownHandler);
		}
	}

	public void EndTutorialChapter()
	{
		// Any steps still queued are dropped before every recorded control and camera movement are
		// restored.
		tutorialSteps.Clear();
		EnableAllSelectables();
		EnableCameraMovement(true);
	}

	public void StartNextStep(TutorialStep sender)
	{
		// With two steps queued, the first two completions start them and the third completion
		// ends the chapter.
		if (tutorialSteps.Count > 0)
		{
			var step = tutorialSteps.Dequeue();
			step.StartStep();
		}
		else
		{
			EndTutorialChapter();
		}
	}

	public T CreateTutorialStep<T>(Transform parent = null) where T : TutorialStep
	{
		// The object's name joins "TutorialStep" with the type's full name.
		var step = new GameObject("TutorialStep" + typeof(T), typeof(T));
		if (parent == null)
		{
			step.transform.SetParent(transform);
		}
		else
		{
			step.transform.SetParent(parent);
		}
		var stepComponent = step.GetComponent<T>();
		// The step is not queued here, so it advances the queue only if it is passed to
		// EnqueueStep.
		stepComponent.master = this;
		return stepComponent;
	}
}
