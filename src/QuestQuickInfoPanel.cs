/*
 * Fills a compact quest panel with icons, a text line and progress on one target requirement. The
 * main view uses the quest's info and its first requirement. The additional view uses the
 * description and the second requirement, and the same flag picks the foreground icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestQuickInfoPanel : MonoBehaviour
{
	public Image backgroundImage;

	public Image foregroundImage;

	public Text QuickInfo;

	public Text Progress;

	public Image CompleteIcon;

    public void Setup(QuestController quest, bool isAdditional = false)
	{
		Sprite questBackgroundIcon = quest.GetQuestBackgroundIcon();
		// A missing background icon keeps whatever sprite the image already had, while a missing
		// foreground icon hides that image.
		if (questBackgroundIcon != null)
		{
			backgroundImage.sprite = questBackgroundIcon;
		}
        Sprite questForegroundIcon = quest.GetQuestForegroundIcon(isAdditional);
		if (questForegroundIcon != null)
		{
			foregroundImage.sprite = questForegroundIcon;
			foregroundImage.enabled = true;
		}
		else
		{
			foregroundImage.enabled = false;
		}
        if (!isAdditional)
            QuickInfo.text = quest.ServerData.info;
        else
            QuickInfo.text = quest.ServerData.description;
		FillProgressInfo(quest, isAdditional);
	}

	private void UpdateIconsIfCompleted(bool completed)
	{
		CompleteIcon.gameObject.SetActive(completed);
	}

    private void FillProgressInfo(QuestController displayedQuest, bool isAdditional)
    {
        // With no requirement list, the progress text and complete icon keep their previous state.
        if (displayedQuest.TotalTargetRequirements != null)
        {
            int completedAmount = -1;
            BalancingRequirement balancingRequirement = null;
            // Each view needs its requirement index to exist; otherwise balancingRequirement stays
            // null and nothing is updated.
            if (!isAdditional && displayedQuest.TotalTargetRequirements.Count > 0)
            {
                balancingRequirement = displayedQuest.TotalTargetRequirements[0];
                completedAmount = displayedQuest.GetCompletedAmount(balancingRequirement);
                // The tick shows once completed reaches the target, as with 5 of 5 or 6 of 5.
                CompleteIcon.gameObject.SetActive(completedAmount >= balancingRequirement.amount);
            }
            else if (isAdditional && displayedQuest.TotalTargetRequirements.Count > 1)
            {
                balancingRequirement = displayedQuest.TotalTargetRequirements[1];
                completedAmount = displayedQuest.GetCompletedAmount(balancingRequirement);
                CompleteIcon.gameObject.SetActive(completedAmount >= balancingRequirement.amount);
            }
            // Progress is written without spaces, for example 3/10.
            if (balancingRequirement != null)
                Progress.text = displayedQuest.GetCompletedAmount(balancingRequirement).ToString("N0") + "/" + balancingRequirement.amount.ToString("N0");
        }
    }
}
