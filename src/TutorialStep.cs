/*
 * Builds a tutorial as a tree of step components in the scene hierarchy. StartStep collects the
 * nearest active child steps, gives them the same master, hooks ChildStepCompleted to each and
 * starts them in order. A step finishes only when CompleteStep has been called on it and every
 * child has reported completion. It then invokes StepCompleted, which is how a parent learns of
 * it, and destroys its GameObject.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

public class TutorialStep : MonoBehaviour {

	public UnityEvent StepStarted;
    [SerializeField]
    public StepCompletedEvent StepCompleted;

    public TutorialStep parentStep;
    public List<TutorialStep> childSteps = new List<TutorialStep>();


    /// <summary>
    /// Counts children that reported completion since the last StartStep.
    /// </summary>
    protected int childStepsCompleted;

    public TutorialController master { get; set; }
    /// <summary>
    /// Set by CompleteStep; it means this step itself is done, not that its children are.
    /// </summary>
    public bool Completed { get; private set; }

	private void Start()
	{
		// parentStep is only available after Unity's Start has run for this component.
		FindParentStep(transform.parent);
	}

    protected void FindImmediateChildSteps()
    {
        // Cleared first so that a restart does not list the same child twice.
        childSteps.Clear();
        FindImmediateChildSteps(transform);
    }

    // check if there is a step component above us in the hierarchy
    void FindParentStep(Transform parent)
    {
        if(parent == null)
            return;
		
		// Walks up past non-step objects until a step or the root is found.
		parentStep = parent.GetComponent<TutorialStep>();
		if(!parentStep)
		{
            FindParentStep(parent.parent);
		}
    }

    // check again all immediate child steps
    void FindImmediateChildSteps(Transform parent)
    {
        // Inactive children and everything below them are skipped. Non-step objects are searched
        // through, but a found step is not descended into. Example: A with children B (plain,
        // holding step C) and step D (holding step E) gives A the children C and D, while E
        // belongs to D.
        foreach (Transform child in parent)
        {
            if (!child.gameObject.activeInHierarchy)
            {
                continue;
            }
            TutorialStep step = child.GetComponent<TutorialStep>();
            if (step == null)
            {
                FindImmediateChildSteps(child);
            }
            else
            {
                childSteps.Add(step);
            }
        }
    }

    public virtual void StartStep()
    {
        FindImmediateChildSteps();
        OnStartStep();
        // Reset after StepStarted has been invoked, so listeners of StepStarted still see the
        // previous Completed value.
        Completed = false;
        childStepsCompleted = 0;

        // start all child steps
        foreach (var step in childSteps)
        {
            step.master = this.master;
			if(step.StepCompleted == null)
			{ // if it already has a StepCompleted Listener, don't override it
				step.StepCompleted = new StepCompletedEvent();
			}
			else
			{
				// Removed before being added again, so restarting the parent does not count one
				// child twice.
				step.StepCompleted.RemoveListener(ChildStepCompleted);
			}
			step.StepCompleted.AddListener(ChildStepCompleted);
            // Started after the listener is attached, so a child that completes inside its own
            // StartStep is still counted.
            step.StartStep();
        }
    }

    public virtual void CompleteStep()
    {
        Completed = true;
        // With no children, or with all of them already done, the step finishes at once. Otherwise
        // ChildStepCompleted finishes it later. Example: 2 children with 1 done means it waits.
        if(childSteps == null || childStepsCompleted >= childSteps.Count)
        {
            AllStepsCompleted();
        }
    }

    protected string GetRecursiveParentString(string childname)
    {
        string s = childname;
        // Example: "Tap" under "Intro" under "Chapter1" gives "Chapter1.Intro.Tap". A parent whose
        // name equals the string built so far is not prefixed.
        if(this.gameObject.name != childname)
        {
            s = this.gameObject.name + "." + childname;
        }
        if(parentStep != null)
        {
            return parentStep.GetRecursiveParentString(s);
        }
        return s;
    }

    void ChildStepCompleted (TutorialStep sender)
	{
        // Unsubscribed so that a child firing again does not raise the count twice.
        sender.StepCompleted.RemoveListener(ChildStepCompleted);
        childStepsCompleted++;
        // Both halves are needed: children alone do not end a step that has not been completed
        // itself.
        if (Completed && childStepsCompleted >= childSteps.Count)
        {
            AllStepsCompleted();
        }
    }

    protected virtual void AllStepsCompleted()
    {
		OnCompleteStep();

		// Unity's object truth test is false once the object is destroyed, so Destroy is skipped
		// if a StepCompleted listener already destroyed it.
		if(this)
		{
	        Destroy(gameObject);
		}

    }

    protected void OnStartStep()
    {
        if(StepStarted != null) StepStarted.Invoke();
    }
    protected void OnCompleteStep()
    {
        if(StepCompleted != null) StepCompleted.Invoke(this);
    }
    /// <summary>
    /// Serializable so that Unity can store and show the event's listeners in the inspector.
    /// </summary>
    [System.Serializable]
    public class StepCompletedEvent : UnityEvent<TutorialStep> { }
    [System.Serializable]
    public class ProcessFinishedEv : UnityEvent<ProcessFinishedEvent, object> {}
}
