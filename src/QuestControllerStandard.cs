/*
 * Standard quest controller that creates a quest bar entry on construction and uses that entry's
 * notification icon. Show runs the base behaviour first and then opens the standard info frame.
 * DestroyQuest removes the bar entry before the base cleanup.
 */
using UnityEngine;
using UnityEngine.Events;

public class QuestControllerStandard : QuestController
{
    public QuestBarItem questBarItem;

    public QuestControllerStandard(QuestServerData serverData) : base(serverData)
    {
        questBarItem = Singleton<GUIController>.Instance.frames.questBar.CreateQuestBarItem(this);

        notificationIcon = questBarItem.notificationIcon;
        UpdateNotificationIcon();
    }

	public override void Show()
    {
        base.Show();
        Singleton<GUIController>.Instance.frames.questInfoStandard.Show(this);
    }

    public override void DestroyQuest()
    {
        // The bar entry is removed only while the GUI singleton still exists.
        if(Singleton<GUIController>.Instance != null)
            Singleton<GUIController>.Instance.frames.questBar.RemoveQuestBarItem(questBarItem);

        base.DestroyQuest();
    }

}
