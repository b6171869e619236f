using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

/// <summary>
/// The shop: hard currency packages sold through the store (ShopManager), restoring earlier
/// purchases, and the rewarded video offer. Opening it starts the store with the shop items of
/// balancing; the packages are listed once the store has its products.
/// </summary>
public class GUIFrameWindowShop : GUIFrameWindow
{
    public GameObject HardCurrencyPanel;
    public GameObject SoftCurrencyPanel;
    public Transform ProductsContent;
    public ImageTextItem DummyProduct;
    public Button RestoreButton;
    public AdStarterDisplay AdStarter;

    private ItemPool<ImageTextItem, Product> productPool;

    public override void Awake()
    {
        base.Awake();

        productPool = new ItemPool<ImageTextItem, Product>(DummyProduct, ProductsContent, 5);
        productPool.ItemModifiers += DisplayProduct;
        productPool.HideAll();

        RestoreButton.onClick.AddListener(() => ShopManager.Instance.RestorePurchases());
    }

    /// <summary>
    /// Opens the shop on its soft currency page or, with false, on the hard currency packages.
    /// </summary>
    public void ShowShop(bool showSoftCurrency)
    {
        HardCurrencyPanel.SetActive(!showSoftCurrency);
        SoftCurrencyPanel.SetActive(showSoftCurrency);
        Show();
    }

    public override void Show()
    {
        base.Show();
        AdStarter.Reinit();

        // Every shop item key of balancing is offered as a store product.
        List<string> shopItemKeys = new List<string>();
        foreach (Dictionary<string, ShopItemServerData> items in GameMaster.Instance.Balancing.shopitems.Values)
        {
            shopItemKeys.AddRange(items.Keys);
        }
        ShopManager.Instance.Init(shopItemKeys);
    }

    /// <summary>
    /// Called by ShopManager when the store has its products, which can be some time after Show.
    /// </summary>
    public void UpdateDisplayItemsDelayed(Product[] products)
    {
        productPool.FillPool(new List<Product>(products));
    }

    private void DisplayProduct(ImageTextItem item, Product product)
    {
        item.reference = product.definition.id;
        item.text.text = product.metadata.localizedPrice.ToString("N2") + " " + product.metadata.isoCurrencyCode;
        item.image.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + product.definition.id);
        item.buttonComponent.onClick.RemoveAllListeners();
        item.buttonComponent.onClick.AddListener(() => ShopManager.Instance.BuyProductID(product.definition.id));
    }
}
