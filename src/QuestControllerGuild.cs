/*
 * Guild quest controller that reuses the notification icon on the friend list button and refreshes
 * it on creation.
 */
using UnityEngine.Events;
using UnityEngine.UI;

public class QuestControllerGuild : QuestController
{
	public QuestControllerGuild(QuestServerData serverData) : base(serverData)
	{
		notificationIcon = Singleton<GUIController>.Instance.buttons.friendListButton.GetComponentInChildren<NotificationIconController>();
        UpdateNotificationIcon();
    }

    /// <summary>
    /// Sums target and completed amounts over all total target requirements; targets 10 and 30 with
    /// 5 and 15 done give 20/40 = 0.5. A zero total returns 0.
    /// </summary>
    public float GetCompletedPercentage()
    {
        int totalAmount = 0;
        int completedAmount = 0;
        foreach (var req in TotalTargetRequirements)
        {
            totalAmount += req.amount;
            completedAmount += GetCompletedAmount(req);
        }

        if (totalAmount > 0)
        {
            return (float)completedAmount/totalAmount;
        }
        return 0;
    }
}
