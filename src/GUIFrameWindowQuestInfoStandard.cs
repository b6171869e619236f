/*
 * Extends the quest info window with a reward list, two quick-info panels, a countdown for daily
 * quests and a claim button for completed quests. Awake builds a reward pool that renders each
 * reward through FillRewardDisplay. Show fills the base title and text first, then the rewards and
 * panels. Hide stops the countdown before the base clears the stored quest. Accepting claims that
 * stored quest at the button's position and closes the current frame.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class GUIFrameWindowQuestInfoStandard : GUIFrameWindowQuestInfo
{
    public GameObject Timer;
    public Text TimerContent;

    public Button AcceptButton;

    public Transform RewardItemsContentPanel;
    public InventoryItemDisplayController RewardDummy;
    ItemPool<InventoryItemDisplayController, BalancingRequirement> rewardPool;

    public QuestQuickInfoPanel questPanel;
    public QuestQuickInfoPanel questPanelAdditional;

	public override void Awake()
    {
        base.Awake();

        rewardPool = new ItemPool<InventoryItemDisplayController, BalancingRequirement>(RewardDummy, RewardItemsContentPanel, 5);
        rewardPool.PreFill(2);
        // FillRewardDisplay is registered as the modifier the pool applies to each display with
        // its reward.
        rewardPool.ItemModifiers += FillRewardDisplay;

        AcceptButton.onClick.AddListener(AcceptCompletion);
    }

    public void Show(QuestController quest)
    {
		base.Show(quest);

		if (quest.category == QuestCategory.daily_quest)
        {
            Timer.gameObject.SetActive(true);
            // Started by name so that Hide can stop it with the same string.
            StartCoroutine("UpdateTimerEverySecond");
        }
        else
        {
            Timer.gameObject.SetActive(false);
        }

        rewardPool.FillPool(quest.Rewards);
        questPanelAdditional.gameObject.SetActive(false);
		questPanel.Setup(quest, false);
		AcceptButton.gameObject.SetActive(quest.NotificationState == NotificationState.completed);

        // A single target requirement leaves room for the description; two or more hide the
        // description and show the second panel set up in its place.
        if(quest.TotalTargetRequirements.Count < 2)
        {
            Description.gameObject.SetActive(true);
			questPanelAdditional.gameObject.SetActive(false);
		}
        else
        {
            Description.gameObject.SetActive(false);
			questPanelAdditional.gameObject.SetActive(true);
			questPanelAdditional.Setup(quest, true);
		}
	}

    public override void Hide()
    {
        StopCoroutine("UpdateTimerEverySecond");
        base.Hide();
    }

    void FillRewardDisplay(InventoryItemDisplayController panel, BalancingRequirement reward)
    {
        panel.DisplayReward(reward);
    }

    void AcceptCompletion()
    {
        // Relies on curQuest, which is set only between Show and Hide.
        curQuest.ClaimCompleted(AcceptButton.transform.position, true);
        GUIController.Instance.HideCurrentFrame();
    }

    /// <summary>
    /// Loops until Hide stops it, redrawing the remaining time once per second.
    /// </summary>
    IEnumerator UpdateTimerEverySecond()
    {
        while (true)
        {
            int timeLeft = GetTimeLeft();
            TimerContent.text = TimeHelper.GetFormattedTimeString(timeLeft);

            yield return new WaitForSeconds(1);
        }
    }

    int GetTimeLeft()
    {
        // Duration left until the quest's ending_at.
        return TimeHelper.GetDurationToEndTime(curQuest.ServerData.ending_at);
    }
}
