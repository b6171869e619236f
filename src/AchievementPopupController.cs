/*
 * Queues achievement popups and shows them one at a time. ShowAchievements pushes entries and, if
 * no chain is running, starts a coroutine that displays one entry, waits three seconds and pays
 * out its EARN rewards. The coroutine then either restarts itself for the next entry or hides the
 * frame. The isShowingAchievement flag is the shared state that keeps only one chain alive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementPopupController : GUIFrame
{
    public List<Image> stageIcon;
    public Text achievementText;

    private bool isShowingAchievement = false;
    /// <summary>
    /// A stack, so the last entry pushed is shown first: a list [A, B] displays B, then A.
    /// </summary>
    private Stack<AchievementData> achievementsToShow = new Stack<AchievementData>();

    public override void Start()
    {
        base.Start();
    }

    public void ShowAchievements(List<AchievementData> achievements)
    {
        foreach (AchievementData achievement in achievements)
        {
            achievementsToShow.Push(achievement);
        }

        if (!isShowingAchievement)
        {
            isShowingAchievement = true;
            StartCoroutine(ShowSingleAchievementCo());
            Show();
        }
    }

    IEnumerator ShowSingleAchievementCo()
    {
        AchievementData currentAchievement = achievementsToShow.Pop();
        achievementText.text = GameMaster.Instance.LocaManager.GetLocalisedString("achievements", currentAchievement.key);


        for (int i = 0; i < stageIcon.Count; i++)
        {
            // Only the icon at index stage - 1 is enabled, so stage 2 lights index 1; a stage
            // outside the list's range leaves all icons off.
            stageIcon[i].enabled = (i == currentAchievement.stage - 1);
        }

        yield return new WaitForSeconds(3f);

        if (currentAchievement.actions.ContainsKey("EARN"))
        {
            List<BalancingRequirement> rewards = currentAchievement.actions["EARN"];
            
            foreach(BalancingRequirement reward in rewards)
            {
                if(reward.reference == "hard")
                {
                    Messenger.Broadcast("hardCurrencyEarned", reward.amount, CyviVel.AnalyticsManager.HARDCURRENCYEARNEDCONTEXT.Achievement);
                }
            }

            GameMaster.Instance.Inventory.ClaimRewards(rewards, transform.position);
        }
        
        if (achievementsToShow.Count <= 0)
        {
            isShowingAchievement = false;
            Hide();
        }
        else
        {
            StartCoroutine(ShowSingleAchievementCo());
        }
    }
}
