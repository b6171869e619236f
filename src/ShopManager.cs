/*
 * Connects Unity IAP to the shop window and to the game server. Init registers each given key as a
 * consumable product. OnInitialized stores the store controller in statics and pushes the product
 * list to the shop window, and later Init calls reuse that list. BuyProductID starts a store
 * purchase. ProcessPurchase forwards the receipt to the server and applies the rewards the server
 * returns.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.Events;
using UnityEngine.Purchasing;
using Stores;
using UnityEngine.Analytics;

public class ShopManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Points to the most recently awakened instance, because Awake overwrites it.
    /// </summary>
    public static ShopManager Instance;
    /// <summary>
    /// The product list from the last successful initialization, shared by later Init calls.
    /// </summary>
    private static Product[] cachedProducts;

    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    void Awake()
    {
        Instance = this;
    }

    public void Init(List<string> shopItemKeys)
    {
        // Once OnInitialized has run, later calls skip initialization and only refresh the shop
        // window with the cached products.
        if (m_StoreController == null && !IsInitialized())
        {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            foreach (var key in shopItemKeys)
            {
                // Every key is registered as Consumable, so each product can be bought repeatedly.
                builder.AddProduct(key, ProductType.Consumable);
            }

            UnityPurchasing.Initialize(this, builder);
        }
        else if (cachedProducts != null)
        {
            Singleton<GUIController>.Instance.frames.shopWindow.UpdateDisplayItemsDelayed(cachedProducts);
        }
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyProductID(string productId)
    {
        if (this.IsInitialized())
        {
            // WithID returns null for ids that were not registered in Init.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.LogError("BuyProductID: " + productId + "FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.LogError("BuyProductID: " + productId + " FAIL. Not initialized.");
        }
    }

    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google.
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        if (!this.IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

            // Begin the asynchronous process of restoring purchases.
            apple.RestoreTransactions((result) => 
                {
                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });

        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        // Caching the products lets Init refill the shop window without a new store
        // initialization.
        cachedProducts = controller.products.all;
        Singleton<GUIController>.Instance.frames.shopWindow.UpdateDisplayItemsDelayed(cachedProducts);
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Singleton<GUIController>.Instance.frames.confirmationDialoge.Show(GUIFrameWindowConfirmation.WindowType.Accept,
            "Error",
            error.ToString(), null, null);

        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error); 

    }

    /// <summary>
    /// Called by Unity IAP for each purchase. Returning Complete at once tells the store the
    /// transaction is finished before the server has answered, and the rewards arrive only through
    /// positiveAction.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        ServerRequest<PurchaseAnswerServerData> request = new ServerRequest<PurchaseAnswerServerData>("store/purchase_hard");

        WWWForm form = new WWWForm();
        form.AddField("reference", args.purchasedProduct.definition.id);
        form.AddField("receipt", args.purchasedProduct.receipt);
        string platform = null;
        // platform stays null on any runtime not listed here, including editors other than the
        // Windows editor.
        if(Application.platform == RuntimePlatform.Android)
        {
            platform = "Android";
        }
        else if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            platform = "iOS";
        }
        else if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            platform = "Windows";
        }
        form.AddField("platform", platform);

        request.positiveAction = (answer) => {
            // EARN lists are applied with false and GIVE lists with true as the second
            // ExecuteRequirements argument. Other keys are ignored.
            foreach(string action in answer.actions.Keys){

                if(action == "EARN")
                { 
                    
                    GameMaster.Instance.Inventory.ExecuteRequirements(answer.actions[action], false);
                }
                if(action == "GIVE")
                {
                    GameMaster.Instance.Inventory.ExecuteRequirements(answer.actions[action], true);
                }
            }

            Singleton<GUIController>.Instance.HideCurrentFrame();


            // Reads the first EARN entry, so the answer must contain a non-empty EARN list. The
            // price and currency come from the store's metadata.
            Messenger.Broadcast<int, decimal, string, string>("hardCurrencyBought", answer.actions["EARN"][0].amount, args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode, args.purchasedProduct.definition.id);
        };

        request.form = form;
        request.Send();

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

}
