/*
 * Shows one good. Setting GoodData loads the icon named "spr_" plus the good's asset id, while the
 * owner, such as the storage window, writes the amount text. Awake hooks a hold-down handler on
 * the same object, if one exists, so that the description frame opens anchored at this item's
 * rect.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One good shown as icon and amount text. Holding it down shows the good's production
/// description until released; RemoveProductionGoodDescription turns that off.
/// </summary>
public class StorageGood : MonoBehaviour
{
    public Image image;
    public Text text;
    public Button buttonComponent;

    private Producable goodData;
    private BasicHoldDownHandler holdDownHandler;

    public Producable GoodData
    {
        get
        {
            return goodData;
        }
        set
        {
            goodData = value;
            // Setting null clears the data but leaves the previous sprite shown.
            if (goodData != null)
            {
                image.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + goodData.asset_id);
            }
        }
    }

    private void Awake()
    {
        holdDownHandler = GetComponent<BasicHoldDownHandler>();
        // Without a BasicHoldDownHandler, holding does nothing and RemoveProductionGoodDescription
        // has nothing to unhook.
        if (holdDownHandler != null)
        {
            holdDownHandler.HoldDown += ShowProductionGoodDescription;
            holdDownHandler.HoldUp += HideProductionGoodDescription;
        }
    }

    public void RemoveProductionGoodDescription()
    {
        if (holdDownHandler != null)
        {
            holdDownHandler.HoldDown -= ShowProductionGoodDescription;
            holdDownHandler.HoldUp -= HideProductionGoodDescription;
        }
    }

    private void ShowProductionGoodDescription()
    {
        // Before GoodData is set there is nothing to describe, but releasing still calls Hide.
        if (goodData != null)
        {
            Singleton<GUIController>.Instance.frames.goodDescription.Show(goodData, transform as RectTransform);
        }
    }

    private void HideProductionGoodDescription()
    {
        Singleton<GUIController>.Instance.frames.goodDescription.Hide();
    }
}
