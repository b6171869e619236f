using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Storage building window: every stored good with its amount, the used and total capacity, the
/// way to recycle goods and the storage's upgrade.
/// </summary>
public class GUIFrameWindowStorage : GUIFrameWindow
{
    public Text CapacityText;
    public Transform GoodsContent;
    public StorageGood DummyGood;
    public Button SalvageButton;

    private ItemPool<StorageGood, Producable> goodPool;
    private UpgradeButton upgradeButton;

    public override void Awake()
    {
        this.upgradeButton = base.GetComponentInChildren<UpgradeButton>();
        sendOpenCloseMessages = false;
        base.Awake();

        goodPool = new ItemPool<StorageGood, Producable>(DummyGood, GoodsContent, 5);
        goodPool.ItemModifiers += DisplayGood;
        goodPool.HideAll();

        // The recycle window replaces this one as the current frame.
        SalvageButton.onClick.AddListener(() => Singleton<GUIController>.Instance.frames.selectItemsWindow.DisplayStorageSalvage());
    }

    public void Open(BuildingController storage)
    {
        InventoryController inventory = GameMaster.Instance.Inventory;
        CapacityText.text = inventory.StorageCount.ToString("N0") + "/" + inventory[GlobalNames.Balancing.Reference.Capacity].ToString("N0");
        goodPool.FillPool(inventory.GetProducables());
        Show();
        upgradeButton.Setup(storage, this);
    }

    private void DisplayGood(StorageGood item, Producable good)
    {
        item.GoodData = good;
        item.text.text = GameMaster.Instance.Inventory[good.asset_id].ToString("N0");
    }

    public override void Hide()
    {
        base.Hide();
        Messenger.Broadcast("buildingClosed");
    }
}
