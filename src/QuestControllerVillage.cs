/*
 * Building-based village quest that opens the village quest info frame before running the base
 * Show.
 */
using UnityEngine;
using UnityEngine.Events;

public class QuestControllerVillage : QuestControllerBuildingBased
{
    public QuestControllerVillage(QuestServerData serverData) : base(serverData)
	{
	}


    public override void Show()
    {
		Singleton<GUIController>.Instance.frames.questInfoVillage.Show(this);
        base.Show();
    }
}
