/*
 * Seasonal window for donating one good toward a staged quest. Show fetches the quest's
 * "contribute" steps from the server once. InitContributeWindow then rebuilds reward markers along
 * a meter and recomputes the per-good running totals. A successful donation either advances those
 * totals and the meter, or, for an "endless" quest, spawns a reward scaled to the amount. The step
 * list, totals, spacing and marker lists are shared state rebuilt on each init, and
 * _AllowContribute blocks Contribute while the meter is being set.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json;

public class GUIFrameWindowQuestInfoSeasonalContribute : GUIFrameWindowQuestInfoSeasonal
{
	public GoodAmountSelector goodAmountSelector;
    public Slider contributeMeter;
    public SeasonalQuestContributeRewardItem contributeRewardItemDummy;
    public Text contributeSliderHandleLabel;
    public Transform rewardHighestPositionAnchor;
    public Transform rewardLowestPositionAnchor;
    /// <summary>
    /// This is the meter width of one step, 1 / step count; four steps give 0.25.
    /// </summary>
    private float normalizedSliderDistanceBetweenRewards;
	private List<QuestServerData> allStaticContributeSteps = new List<QuestServerData>();
    private List<SeasonalQuestContributeRewardItem> m_RewardItems = new List<SeasonalQuestContributeRewardItem>();
    private List<SeasonalQuestContributeRewardItem> instantiatedContributeRewardItems = new List<SeasonalQuestContributeRewardItem>();
    /// <summary>
    /// Running totals are keyed by the good's reference and cover donated and required amounts for
    /// all steps up to the current stage.
    /// </summary>
    private Dictionary<string, int> m_TotalContributed = new Dictionary<string, int>();
    private Dictionary<string, int> m_TargetContributed = new Dictionary<string, int>();
    private bool _AllowContribute = true;

	[SerializeField]
	private GameObject m_EndlessRewardPanel;
	[SerializeField]
	private Image m_EndlessRewardIcon;
	[SerializeField]
	private Text m_EndlessRewardText;
	[SerializeField]
	private Animator m_ContributionAnimator; 

	public override void Awake()
	{
		base.Awake();
		goodAmountSelector.acceptButton.onClick.AddListener(Contribute);
	}

	public override void Show(QuestController quest)
	{
		base.Show(quest);
		UpdateQuestDisplay(quest, true);
	}

	public void UpdateQuestDisplay(QuestController quest, bool init = false)
	{
		curQuest = quest;
		contributeSliderHandleLabel.text = string.Empty;
		// Markers from an earlier build are destroyed first, so repeated rebuilds do not pile them
		// up.
		ClearRewardList();
		ChangeContributeGood();
		Description.text = curQuest.ServerData.description;
		if (init)
		{
			// Only the init path fetches the step list; later rebuilds reuse the last fetched
			// list.
			allStaticContributeSteps = new List<QuestServerData>();
			ServerRequest<List<QuestServerData>> serverRequest = new ServerRequest<List<QuestServerData>>(string.Format("gamestate/quests/seasonal/{0}", curQuest.ServerData.key));
			serverRequest.subkey = "quest_list";
			serverRequest.positiveAction = delegate(List<QuestServerData> allSeasonalQuestSteps)
			{
				foreach (QuestServerData seasonalQuestStep in allSeasonalQuestSteps)
				{
					if (seasonalQuestStep.info == "contribute")
					{
						allStaticContributeSteps.Add(seasonalQuestStep);
					}
				}
				InitContributeWindow(init);
			};
			serverRequest.Send();
		}
		else
		{
			InitContributeWindow(init);
		}
	}

	private void InitContributeWindow(bool init)
	{
        // The dummy is switched on while it is cloned so the copies start active, and switched off
        // at the end so the template stays hidden.
        contributeRewardItemDummy.gameObject.SetActive(true);
        normalizedSliderDistanceBetweenRewards = 1f / allStaticContributeSteps.Count;
        m_TotalContributed.Clear();
		m_TargetContributed.Clear();
		for (int i = 0; i < allStaticContributeSteps.Count; i++)
		{
			string reference = string.Empty;
			int contributed = 0;
			int target = 0;
			// Totals are cumulative: earlier stages count in full, the current stage counts its IS
			// amount and later stages add nothing. With three stages of 100 each of one good,
			// current stage 2 and IS 40, the totals become 140 / 200 and the selector's maximum
			// becomes 60.
			GetContributedGoodsPerQuest(allStaticContributeSteps[i], out reference, out contributed, out target);
            if (!m_TotalContributed.ContainsKey(reference))
            {
                m_TotalContributed.Add(reference, 0);
                m_TargetContributed.Add(reference, 0);
            }
            if (curQuest.ServerData.current_stage >= allStaticContributeSteps[i].current_stage)
            {
                m_TotalContributed[reference] += contributed;
                m_TargetContributed[reference] += target;
            }
			if (allStaticContributeSteps[i].current_stage == curQuest.ServerData.current_stage)
            {
                goodAmountSelector.MaxGoodAmount = m_TargetContributed[reference] - m_TotalContributed[reference];
                // Init is passed as instant, so the first Show jumps the meter into place while a
                // rebuild with init false animates it.
                StartCoroutine(SetContributeMeter(i, m_TotalContributed[reference], m_TargetContributed[reference], init));
            }
			// For an endless quest the meter is set with an index equal to the step count, whose
			// offset alone is 1; this happens once per step.
			if (curQuest.ServerData.info == "endless")
			{
				StartCoroutine(SetContributeMeter(allStaticContributeSteps.Count, m_TotalContributed[reference], m_TargetContributed[reference], init));

			}
			BalancingRequirement earnRequirement = allStaticContributeSteps[i].actions["EARN"][0];
            GameObject rewardGO = Instantiate(contributeRewardItemDummy.gameObject);
            rewardGO.transform.SetParent(contributeRewardItemDummy.transform.parent, true);
            rewardGO.transform.localScale = Vector3.one;
			// The "_token" suffix is stripped from the EARN reference in place, so the cached step
			// keeps the change across rebuilds.
			earnRequirement.reference = earnRequirement.reference.Replace("_token", string.Empty);
            SeasonalQuestContributeRewardItem contributeReward = rewardGO.GetComponent<SeasonalQuestContributeRewardItem>();
			m_RewardItems.Add(contributeReward);
			// Steps below the current stage show as already claimed.
			contributeReward.SetReward(earnRequirement, allStaticContributeSteps[i].current_stage < curQuest.ServerData.current_stage);
            instantiatedContributeRewardItems.Add(contributeReward);
            // Markers sit (i + 1) steps along the line between the anchors; with four steps they
            // land at 0.25, 0.5, 0.75 and 1, so the last one is on the highest anchor.
            float index01 = ((1 + i) * normalizedSliderDistanceBetweenRewards);
            Vector3 finalPosition = Vector3.Lerp(rewardLowestPositionAnchor.position, rewardHighestPositionAnchor.position, index01);
            rewardGO.transform.position = finalPosition;
		}

		if(curQuest.ServerData.info == "endless")
		{
			m_EndlessRewardPanel.SetActive(true);
			// The preview equals the EARN amount times the selected amount, for example 5 × 20 =
			// 100. Nulling the callback first keeps rebuilds from stacking handlers.
			m_EndlessRewardText.text = (curQuest.ServerData.actions["EARN"][0].amount * goodAmountSelector.CurrentGoodAmount).ToString();
			goodAmountSelector.OnGoodOrAmountChanged = null;
			goodAmountSelector.OnGoodOrAmountChanged += (Producable p, int amount) => 
			{
				m_EndlessRewardText.text = (curQuest.ServerData.actions["EARN"][0].amount * amount).ToString();
			};
			m_EndlessRewardIcon.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + curQuest.ServerData.actions["EARN"][0].reference);
		}
		else
		{
			m_EndlessRewardPanel.SetActive(false);
		}

        contributeRewardItemDummy.gameObject.SetActive(false);
	}

    private void ClearRewardList()
    {
        if (instantiatedContributeRewardItems.Count > 0)
        {
            for (int i = instantiatedContributeRewardItems.Count - 1; i >= 0; i--)
                Destroy(instantiatedContributeRewardItems[i].gameObject);

            instantiatedContributeRewardItems.Clear();
            m_RewardItems.Clear();
        }
    }

	private void ChangeContributeGood()
	{
		Producable selectedGood = GameMaster.Instance.Balancing.all_events_and_goods[curQuest.ServerData.actions["GIVE"][0].reference];
		goodAmountSelector.SelectedGood = selectedGood;
	}

	public override void Hide()
	{
		base.Hide();
	}

	private System.Collections.IEnumerator SetContributeMeter(int currentStageIndex, int contributedAmount, int targetAmount, bool instant = true)
	{
		_AllowContribute = false;
		goodAmountSelector.acceptButton.interactable = false;
		float alreadyCompletedStepsOffset = currentStageIndex * normalizedSliderDistanceBetweenRewards;
		// Progress inside the current step is the shown quest's IS / GIVE, scaled to one step. For
		// example, 40 / 100 × 0.25 = 0.1, added to index × 0.25. The float cast keeps 40 / 100
		// from truncating to 0.
		float currentStepCompleted = (float)curQuest.ServerData.actions["IS"][0].amount / curQuest.ServerData.actions["GIVE"][0].amount * normalizedSliderDistanceBetweenRewards;
		float startPosition = contributeMeter.value;
		float timer = 0f;    
		float duration = 0.4f;
	    contributeSliderHandleLabel.text = contributedAmount.ToString() + " / " + targetAmount.ToString();

		if(instant)
		{
			contributeMeter.value = alreadyCompletedStepsOffset + currentStepCompleted;
		}
		else
		{
	       // Lerps over 0.4 seconds from the meter's current value, then sets the target value, which
	       // the loop can end just short of.
	       while (timer / duration < 1f)
	       {
	           contributeMeter.value = Mathf.Lerp(startPosition, alreadyCompletedStepsOffset + currentStepCompleted, timer / duration);
	           timer += Time.deltaTime;
	           yield return new WaitForEndOfFrame();
	       }
	       contributeMeter.value = alreadyCompletedStepsOffset + currentStepCompleted;
		}
		goodAmountSelector.acceptButton.interactable = goodAmountSelector.CurrentGoodAmount > 0;
		_AllowContribute = true;
    }

    private void Contribute()
    { 
        if (!_AllowContribute)
            return;
        // The button stays off while the donation is pending; the reply or a refusal turns it back
        // on.
        goodAmountSelector.acceptButton.interactable = false;
        // The requirement is applied to the inventory with true before the request goes out; the
        // refusal path calls it again with false for the same requirement.
        BalancingRequirement contributeRequirement = goodAmountSelector.CreateBalancingRequirementFromSelectedGood();
        GameMaster.Instance.Inventory.ExecuteRequirement(contributeRequirement, true);
        WWWForm form = new WWWForm();
        form.AddField("quest[id]", curQuest.ServerData.id);
        form.AddField("quest[asset_id]", contributeRequirement.reference);
        form.AddField("quest[amount]", contributeRequirement.amount);
        form.AddField("quest[category]", curQuest.category.ToString());
		// The mode is captured now so the reply is handled by the mode the donation was sent in,
		// even if ServerData has changed by then.
		string prevInfo = curQuest.ServerData.info;
        ServerRequest serverRequest = new ServerRequest("gamestate/quests/contribute");
        serverRequest.form = form;
        serverRequest.negativeAction += delegate
        {
            GameMaster.Instance.Inventory.ExecuteRequirement(contributeRequirement, false);
            goodAmountSelector.acceptButton.interactable = true;
        };
        serverRequest.positiveAction += delegate
        {
			// Non-endless donations advance the totals and meter, while endless ones spawn their
			// reward and reset the selector to zero.
			if(prevInfo != "endless")
             	UpdateContributeSlider(contributeRequirement.amount);
			else
			{
				SpawnEndlessReward(contributeRequirement.amount);
				goodAmountSelector.CurrentGoodAmount = 0;
			}
			m_ContributionAnimator.SetTrigger("anim_bounce");
        };
        serverRequest.Send();
    }

	private void SpawnEndlessReward(int amount)
	{
		BalancingRequirement rewardRequirement = new BalancingRequirement();
		// The reward is the EARN amount per unit donated: EARN 5 with 20 donated gives 100.
		rewardRequirement.amount = curQuest.ServerData.actions["EARN"][0].amount * amount;
		rewardRequirement.reference = curQuest.ServerData.actions["EARN"][0].reference;
		// soft, xp and hard are spawned as a collection orb from the selector's position; any
		// other good goes to the inventory through ExecuteRequirement with false.
		if(rewardRequirement.reference == "soft" || rewardRequirement.reference == "xp" || rewardRequirement.reference == "hard")
		{
			OrbFactory.CreateCollectionOrb(rewardRequirement , goodAmountSelector.transform.position);
		}
		else
		{
			GameMaster.Instance.Inventory.ExecuteRequirement(rewardRequirement, false);
		}
	}

    private void UpdateContributeSlider(int contributed)
    {
        string reference = curQuest.ServerData.actions["GIVE"][0].reference;
        // A reply that moved the quest to its next stage (IS back at zero) rebuilds the window for
        // that stage, as a new seasonal quest does.
        if (curQuest.ServerData.actions["IS"][0].amount == 0)
        {
            UpdateQuestDisplay(curQuest);
            return;
        }
        // The amount is added to the GIVE good's running total; for a non-endless quest the
        // maximum shrinks to what is left, for example 200 − 160 = 40.
        m_TotalContributed[reference] += contributed;
		if(curQuest.ServerData.info != "endless")
        	goodAmountSelector.MaxGoodAmount = m_TargetContributed[reference] - m_TotalContributed[reference];
        // These are the same placement rules as in InitContributeWindow, except that the current
        // step animates and the endless case jumps.
        for (int i = 0; i < allStaticContributeSteps.Count; i++)
        {
            if (allStaticContributeSteps[i].current_stage == curQuest.ServerData.current_stage)
                StartCoroutine(SetContributeMeter(i, m_TotalContributed[reference], m_TargetContributed[reference], false));
            if (curQuest.ServerData.info == "endless")
			{
				StartCoroutine(SetContributeMeter(allStaticContributeSteps.Count, m_TotalContributed[reference], m_TargetContributed[reference], true));
			}
        }
    }

    private void HandleQuestUpdate()
    {
		if (curQuest != null && curQuest.NotificationState == NotificationState.completed)
        {
            for (int i = 0; i < allStaticContributeSteps.Count; i++)
            {
                if (allStaticContributeSteps[i].current_stage == curQuest.ServerData.current_stage)
                {
                    m_RewardItems[i].Reveal();
				    GameMaster.Instance.QuestManager.FetchNewQuests();
                }
            }
        }

		if(curQuest.ServerData.status == "failed")
		{
			Singleton<GUIController>.Instance.frames.seasonalQuestFinal.Show();
		}
    }

    private void GetContributedGoodsPerQuest(QuestServerData quest, out string reference, out int contributed, out int target)
    {
        reference = quest.actions["GIVE"][0].reference;
        // A step at the current stage reports its IS amount as donated, and any other step reports
        // its full GIVE amount, which the caller counts only for earlier stages.
        contributed = (quest.current_stage == curQuest.ServerData.current_stage) ? quest.actions["IS"][0].amount : quest.actions["GIVE"][0].amount;
        target = quest.actions["GIVE"][0].amount;
    }
}
