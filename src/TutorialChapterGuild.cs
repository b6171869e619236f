/*
 * Makes the tutorial chapter wait for the building with asset id "guildhall" to exist with no
 * construction process running. CheckCompletion treats that state as already done. ListenForStart
 * either starts at once, waits for the building to be added, or waits for its construction to
 * finish.
 */
using UnityEngine;
public class TutorialChapterGuild : TutorialChapter {

	protected override bool CheckCompletion ()
	{
		BuildingController guild = GameMaster.Instance.BuildingManager.FindFirstBuildingWithAssetID("guildhall");

		if(guild == null)
		{
			return false;
		}

		// A null ConstructionProcess is taken as a finished building.
		if(guild.ConstructionProcess == null)
		{
			return true;
		}

		return false;
	}

	protected override void ListenForStart ()
	{
		BuildingController building = GameMaster.Instance.BuildingManager.FindFirstBuildingWithAssetID("guildhall");
		if(building == null)
		{
			// The handler unsubscribes itself only when a guildhall arrives.
			GameMaster.Instance.BuildingManager.BuildingAdded += HandleBuildingAdded;
		}
		else
		{
			if(building.ConstructionProcess == null)
			{
				StartChapter();
			}
			else
			{
				building.ConstructionProcess.ProcessFinished += HandleBuildingFinished;
			}
		}
	}

	void HandleBuildingAdded (BuildingController building)
	{
		// While this component is disabled the event is ignored but the subscription is kept, so a
		// later guildhall can still start the chapter.
		if(!isActiveAndEnabled)
			return;
		
		if(building.BalancingData.Asset_id == "guildhall")
		{
			GameMaster.Instance.BuildingManager.BuildingAdded -= HandleBuildingAdded;	
			if(building.ConstructionProcess == null)
			{
				StartChapter();
			}
			else
			{
				building.ConstructionProcess.ProcessFinished += HandleBuildingFinished;
			}
		}
	}

	void HandleBuildingFinished (ProcessFinishedEvent e)
	{
		if(!isActiveAndEnabled)
			return;
		// StartChapter runs on any ProcessFinished of the watched construction, and the handler
		// stays subscribed.
		StartChapter();
	}
}
