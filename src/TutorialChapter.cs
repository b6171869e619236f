using UnityEngine;

/// <summary>
/// A step that waits for its start condition, then queues its direct child steps with the master
/// and runs them in order.
/// </summary>
public class TutorialChapter : TutorialStep {

	/// <summary>
	/// If the condition already holds, the chapter is finished and destroyed without playing, and
	/// without the cleanup that would end a chapter already running.
	/// </summary>
	public override void StartStep()
	{
		if(CheckCompletion())
		{
			base.AllStepsCompleted();
		}
		else
		{
			ListenForStart();
		}
	}

	/// <summary>
	/// Checks whether the chapter's condition already holds, so it needs no playing
	/// </summary>
	/// <returns><c>true</c>, if the chapter counts as done, <c>false</c> otherwise.</returns>
	protected virtual bool CheckCompletion()
	{
		return true;
	}

	protected virtual void ListenForStart()
	{}

	/// <summary>
	/// Ends any running chapter first, so only one chapter drives the tutorial at a time.
	/// </summary>
	public virtual void StartChapter()
	{
		master.EndTutorialChapter(); // cleanup before continue

		if(StepStarted != null) StepStarted.Invoke();
		FindImmediateChildSteps();
		foreach (TutorialStep step in childSteps) {
			master.EnqueueStep(step);
		}

		//override TutorialStep Completion Behaviour
		//last child step shouldnt start next steps automatically
		childSteps[childSteps.Count-1].StepCompleted.RemoveListener(master.StartNextStep);
		childSteps[childSteps.Count-1].StepCompleted.AddListener(LastStepCompleted);

		master.StartNextStep(this);
		Messenger.Broadcast<string>("tutorialStarted", this.gameObject.name);
	}

	private void LastStepCompleted(TutorialStep sender)
	{
		childSteps[childSteps.Count-1].StepCompleted.RemoveListener(LastStepCompleted);
		AllStepsCompleted();
		Messenger.Broadcast<string>("tutorialCompleted", this.gameObject.name);
	}

	protected override void AllStepsCompleted ()
	{
		master.EndTutorialChapter(); // cleanup tutorial environment 
		base.AllStepsCompleted ();
	}
}
