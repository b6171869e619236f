/*
 * Shows the daily rewards row. Awake builds an ImageTextItem pool with SetGoodData as its
 * modifier. SetRewards stores the list, picks today's reward, fills the pool and sets each chest's
 * animator state. Show hooks the accept button to close the window. Hide unhooks it, claims
 * today's reward at the button's position and reports hard currency to analytics.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class GUIFrameWindowDailyRewards : GUIFrameWindow
{
    public Text description;

    public ImageTextItem DummyGood;
    public RectTransform ContentPanel;

    public List<BalancingRequirement> rewards;
    public List<ImageTextItem> chests;

    private BalancingRequirement currentReward;

    private ItemPool<ImageTextItem, BalancingRequirement> goodPool;

    public Button acceptButton;

    public override void Awake ()
    {
        base.Awake();


        goodPool = new ItemPool<ImageTextItem, BalancingRequirement>(DummyGood, ContentPanel, 5);
        goodPool.PreFill(5);

        goodPool.ItemModifiers += SetGoodData;
    }

    public override void Show()
    {
        // Hide removes the same method group. Delegates for the same target and method compare
        // equal, so the removal matches.
        acceptButton.onClick.AddListener(Singleton<GUIController>.Instance.HideCurrentFrame);

        base.Show();
    }

    public override void Hide()
    {
        acceptButton.onClick.RemoveListener(Singleton<GUIController>.Instance.HideCurrentFrame);

        // Today's reward is claimed on every Hide, whichever way the window was closed. SetRewards
        // must run first, or it is left unset.
        GameMaster.Instance.Inventory.ClaimReward(currentReward, acceptButton.transform.position);

        // Only a reward referencing "hard" is reported as hard currency earned.
        if (currentReward != null && currentReward.reference == "hard")
        {
            Messenger.Broadcast<int, CyviVel.AnalyticsManager.HARDCURRENCYEARNEDCONTEXT>("hardCurrencyEarned", currentReward.amount, CyviVel.AnalyticsManager.HARDCURRENCYEARNEDCONTEXT.DailyReward);
        }

        base.Hide();
    }

    public void SetRewards(List<BalancingRequirement> rewards, int currentRewardIndex)
    {
        this.rewards = rewards;
        // currentRewardIndex must be a valid index into rewards, or this throws.
        currentReward = rewards[currentRewardIndex];

        goodPool.FillPool(rewards);

        // For example, with five chests and index 2, chests 0 and 1 get DISABLED, chest 2
        // HIGHLIGHTED, and chests 3 and 4 NORMAL.
        for(int i = 0; i < chests.Count; i++)
        {
            if(i < currentRewardIndex)
            {
                chests[i].animator.SetTrigger("DISABLED");
            }
            else if(i > currentRewardIndex)
            {
                chests[i].animator.SetTrigger("NORMAL");
            }
            else if(i == currentRewardIndex)
            {
                chests[i].animator.SetTrigger("HIGHLIGHTED");
            }
        }
    }

    void SetGoodData(ImageTextItem goodPanel, BalancingRequirement good)
    {
        // The sprite asset ID is "spr_" plus the reference. The amount is formatted with group
        // separators.
        goodPanel.image.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + good.reference);
        goodPanel.text.text = good.amount.ToString("N0");
    }
}
