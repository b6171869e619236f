/*
 * Fills one inventory slot in one of four modes: a good with title, amount and a "new" corner
 * icon; a reward with only icon and amount; an event unlock with title and "new" icon but no
 * amount; and a building unlock whose corner icon and title depend on its level. Every mode sets
 * the sprite from "spr_" plus the reference or asset ID. All modes except DisplayGood set the
 * animator's SHOW bool.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InventoryItemDisplayController : MonoBehaviour
{
    public Text titleText;
    public TextMeshProUGUI amountText;
    public Image image;
    public Image cornerIcon;
    public Animator animator;

    public void DisplayGood(BalancingRequirement good)
    {
        titleText.enabled = true;
        titleText.text = GameMaster.Instance.LocaManager.GetLocalisedString("goods", good.reference);
        image.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + good.reference);
        amountText.enabled = true;
        amountText.text = good.amount.ToString("N0");
        cornerIcon.enabled = true;
        cornerIcon.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_notification_new");
    }

    public void DisplayReward(BalancingRequirement good)
    {
        // The title is hidden but keeps whatever text it had before.
        titleText.enabled = false;
        image.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + good.reference);
        amountText.enabled = true;
        amountText.text = good.amount.ToString("N0");
        cornerIcon.enabled = false;
        animator.SetBool("SHOW", true);
    }

    public void DisplayGoodEventUnlock(BalancingRequirement good, string localisedTitle)
    {
        titleText.enabled = true;
        titleText.text = localisedTitle;
        image.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + good.reference);
        amountText.enabled = false;
        cornerIcon.enabled = true;
        cornerIcon.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_notification_new");
        animator.SetBool("SHOW", true);
    }

    public void DisplayBuildingUnlock(string assetID, int level, string localisedTitle)
    {
        titleText.enabled = true;
        titleText.text = localisedTitle;

        // A level above 1 marks an upgrade: a title Farm at level 3 becomes Farm (3) with the
        // upgrade corner icon, while level 1 or lower keeps the plain title and the new icon.
        if(level > 1)
        {
            localisedTitle = localisedTitle + " (" + level + ")";
            titleText.text = localisedTitle;
            cornerIcon.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_notification_upgrade");
        }
        else cornerIcon.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_notification_new");
        
        amountText.enabled = false;
        cornerIcon.enabled = true;
        image.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + assetID);
        animator.SetBool("SHOW", true);
    }
}
