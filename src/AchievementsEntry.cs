/*
 * Fills one achievement row from an AchievementData in a single SetData call. The current and
 * target amounts come from the "IS" and "HAVE" action lists. The title and formatted description
 * are localised from the data key. The stage icons, an optional reward and the progress bar and
 * text are set in the same pass.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

public class AchievementsEntry : MonoBehaviour
{
    public Slider slider;
    public Text title;
    public Text description;
    public Text progress;
    public Text rewardAmount;
    public Image rewardImage;
    public Image progressBarArrowTip;
    public List<Image> stageIcon;

    public void SetData(AchievementData data)
    {
        // Only the first entry of each list is read. Both keys must be present and non-empty, or
        // the lookup or indexing throws.
        int current = data.actions["IS"][0].amount;
        int target = data.actions["HAVE"][0].amount;

        title.text = GameMaster.Instance.LocaManager.GetLocalisedString("achievements", data.key);
        description.text = string.Format(GameMaster.Instance.LocaManager.GetLocalisedString("achievements", data.key + GlobalNames.Localisation.description), target.ToString("N0"));

        for (int i = 0; i < stageIcon.Count; i++)
        {
            // Icons below data.stage are opaque and the rest are faded to alpha 0.1. For example,
            // stage 2 with three icons gives white, white, faded.
            stageIcon[i].color = i < data.stage ? Color.white : ExtensionMethods.Alpha(Color.white, 0.1f);
        }

        // XP is never shown as the reward icon. Only the first non-XP entry is displayed; without
        // one, or without "EARN", the reward is hidden.
        BalancingRequirement reward = data.actions.ContainsKey("EARN") ? data.actions["EARN"].Where(o => o.reference != "xp").FirstOrDefault() : null;
        if (reward != null)
        {
            rewardImage.enabled = true;
            rewardAmount.enabled = true;
            progressBarArrowTip.enabled = true;
            rewardImage.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + reward.reference);
            rewardAmount.text = reward.amount.ToString("N0");
        }
        else
        {
            progressBarArrowTip.enabled = false;
            rewardImage.enabled = false;
            rewardAmount.enabled = false;
        }

        progress.text = current.ToString("N0") + " / " + target.ToString("N0");
        // The float cast avoids integer division. For example, 250 / 1000 gives 0.25 rather than
        // 0.
        slider.value = (float)current / target;
    }
}
