/*
 * Builds, on Awake, one list of mayor dialog localisation keys per entry of ChapterBaseKeys, then
 * walks a chapter/dialog cursor through those lists and shows the localised text in the tutorial
 * dialog frame. Next methods move the cursor and show the new entry, Skip methods only move it,
 * and JumpToChapter sets it directly. The cursor indexes the lists from zero, so dialog 0 is the
 * key ending in "_1".
 */
using System.Collections.Generic;
using UnityEngine;

public class MayorController : MonoBehaviour {

	public string[] ChapterBaseKeys;

	/// <summary>
	/// One list per chapter, in the order of ChapterBaseKeys. It stays null when ChapterBaseKeys is
	/// null.
	/// </summary>
	List<string>[] chapterDialogeLocaKeys;
	int curChapter;
	int curDialog;

	void Awake()
	{
		if(ChapterBaseKeys != null)
		{
			chapterDialogeLocaKeys = new List<string>[ChapterBaseKeys.Length];
			for (int i = 0; i < chapterDialogeLocaKeys.Length; i++) {
				chapterDialogeLocaKeys[i] = new List<string>();
				// Keys are numbered from 1 with no upper bound. Scanning stops at the first number
				// with no default translation, so a missing "_2" hides "_3" and later.
				int dlgIdx = 1; //1st index
				while(true)
				{
					// Example: base key "x" yields "#tutorial.mayor_x_1", "#tutorial.mayor_x_2"
					// and so on, until one has no default text.
					string key = "#tutorial.mayor_" + ChapterBaseKeys[i] + "_" + dlgIdx;
					string baseTranslation = GameMaster.Instance.LocaManager.GetLocalisedStringDefault(key, null);
					if(baseTranslation != null)
					{
						chapterDialogeLocaKeys[i].Add(key);
					}
					else
					{
						break; // no default found: abort
					}
					dlgIdx++;
				}
			}
		}
	}

	public void Reset()
	{
		// Only rewinds the cursor; nothing is shown until a Next, Show or Jump call.
		curChapter = 0;
		curDialog = 0;
	}

	public void NextChapter()
	{
		curChapter++;
		curDialog = 0;

		// The counter is raised before the check, so past the end it only logs and shows nothing.
		if(curChapter >= chapterDialogeLocaKeys.Length)
		{
			Debug.LogError("End of chapters reached.");
		}
		else
		{
			ShowCurrentDialog();
		}
	}

	public void NextDialog()
	{
		curDialog++;

		if(curDialog >= chapterDialogeLocaKeys[curChapter].Count)
		{
			Debug.LogError("End of dialogs in this chapter reached.");
		}
		else
		{
			ShowCurrentDialog();
		}
	}

	public void SkipDialog()
	{
		// Advances without displaying, so that the next NextDialog lands one entry further on.
		curDialog++;
		
		if(curDialog >= chapterDialogeLocaKeys[curChapter].Count)
		{
			Debug.LogError("End of dialogs in this chapter reached.");
		}
	}

	public void SkipChapter()
	{
		curChapter++;
		curDialog = 0;
		
		if(curChapter >= chapterDialogeLocaKeys.Length)
		{
			Debug.LogError("End of chapters reached.");
		}
	}

	public void ShowCurrentDialog()
	{
		DisplayDialog(curChapter, curDialog);
	}

	public void DisplayDialog(int chapter, int dialog)
	{
		// The text is looked up again from the stored key at display time, not cached from Awake.
		string baseTranslation = GameMaster.Instance.LocaManager.GetLocalisedStringDefault(chapterDialogeLocaKeys[chapter][dialog], null);
		Singleton<GUIController>.Instance.frames.tutorialDialoge.Show(baseTranslation);
	}

	public void HideDialog()
	{
		Singleton<GUIController>.Instance.frames.tutorialDialoge.Hide();
	}

	public void JumpToChapter(int chapterIndex, int dialogIndex = 0){
		// The cursor is set before the range checks, which only log.
		curChapter = chapterIndex;
		curDialog = dialogIndex;
		
		if(curChapter >= chapterDialogeLocaKeys.Length)
		{
			Debug.LogError("End of chapters reached.");
		}
		if(curDialog >= chapterDialogeLocaKeys[curChapter].Count)
		{
			Debug.LogError("End of dialogs in this chapter reached.");
		}
		ShowCurrentDialog();
	}
}
