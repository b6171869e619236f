/*
 * Shows a good as an optional label and an optional icon and stores its asset_id in reference; the
 * one-argument Display uses the good's localised name, and the icon is looked up as "spr_" plus
 * the asset_id.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageTextItem : MonoBehaviour
{
    public string reference;
    
    public Text text;
    public Image image;
    public Button buttonComponent;
    public Animator animator;

    public void Display(Producable good)
    {
        Display(good, GameMaster.Instance.LocaManager.GetLocalisedString(good));
    }

    public void Display(Producable good, string text)
    {
        reference = good.asset_id;

        if(this.text != null) {
            this.text.text = text;
        }

        if (image != null) {
            image.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + good.asset_id);
        }
    }

}
