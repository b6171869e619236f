/*
 * Starts a tutorial chapter once the player level, read from the "lvl" inventory entry, reaches
 * StartOnLevel. The level-1 chapter is a special case that depends on whether a residence is
 * already placed.
 */
using UnityEngine;

public class TutorialChapterLevel : TutorialChapter {
	public int StartOnLevel;

	protected override bool CheckCompletion ()
	{
		int curLvl = GameMaster.Instance.Inventory["lvl"];
		// A level-1 player who has already placed a residence is reset through ResetPlayer, and
		// the chapter counts as done.
		if(StartOnLevel == 1 && curLvl == 1)
		{
			if(GameMaster.Instance.BuildingManager.GetPlacedCount("residence") != 0)
			{
				GameMaster.Instance.GameStateManager.ResetPlayer();
				return true;
			}
			return false;
		}
		else
		{
			// Example: StartOnLevel 3 and level 4 means done, so the chapter is skipped.
			if(curLvl >= StartOnLevel)
			{
				return true;
			}
			return false;
		}
	}

	protected override void ListenForStart ()
	{
		if(StartOnLevel == 1)
		{
			StartChapter();
		}
		else
		{
			Messenger.AddListener<int, int>("lvl", LevelChanged);
		}
	}

	void LevelChanged (int newLvl, int nextLvlXP)
	{
		if(!isActiveAndEnabled)
		{
			return;
		}
		// The chapter only starts while the player is at their own player; otherwise the listener
		// stays for the next level message.
		if(newLvl >= StartOnLevel && GameMaster.Instance.ServerController.IsAtOwnPlayer)
		{
			Messenger.RemoveListener<int, int>("lvl", LevelChanged);
			StartChapter();
		}
	}
}
