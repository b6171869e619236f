// Stand-in for UnityEngine.Purchasing (Unity IAP): initialises with the products it is given and answers every purchase unpaid unless a test switches it to pay.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(System.Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString; isoCurrencyCode = currencyCode; this.localizedPrice = localizedPrice;
        }
        public string localizedPriceString { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        readonly List<Product> products;
        internal ProductCollection(List<Product> products) { this.products = products; }
        public Product[] all { get { return products.ToArray(); } }
        public Product WithID(string id) { return products.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        // Set only by a test's own call: then purchases are paid and go to ProcessPurchase with a receipt.
        public static bool TestPaysPurchases = false;

        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        static readonly decimal[] prices = { 0.99m, 4.99m, 9.99m, 19.99m, 49.99m, 99.99m };

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var list = new List<Product>();
            foreach (ProductDefinition d in builder.products)
            {
                // Unity takes prices from the store; here they cycle by position in the builder's
                // list. The first product costs 0.99, the third 9.99 and the seventh 0.99 again,
                // always with a dollar sign and USD.
                decimal price = prices[list.Count % prices.Length];
                list.Add(new Product(d, new ProductMetadata("$" + price.ToString(System.Globalization.CultureInfo.InvariantCulture), "USD", price)));
            }
            var store = new Store(listener, new ProductCollection(list));
            // Unity reports the result later and fails with NoProductsAvailable when nothing can
            // be bought. Here OnInitialized runs before Initialize returns, even for an empty
            // product list, and OnInitializeFailed is never called.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            int transactions;

            public Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }
            public ProductCollection products { get; private set; }

            public void InitiatePurchase(string productId)
            {
                Product p = products.WithID(productId);
                if (p == null) Debug.LogError("[IAP] unknown product " + productId);
                else InitiatePurchase(p);
            }

            public void InitiatePurchase(Product product)
            {
                if (!StandardPurchasingModule.TestPaysPurchases)
                {
                    Debug.Log("[IAP] purchase of " + product.definition.id + " declined: billing stand-in takes no payment");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.transactionID = "test-" + (++transactions);
                product.receipt = "{\"Store\":\"TestStore\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + product.definition.id + "\"}";
                // The result of ProcessPurchase is ignored here, so Pending is treated like
                // Complete.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

            /// <summary>
            /// Reports success at once without replaying any earlier purchase through
            /// ProcessPurchase, as Unity's restore would.
            /// </summary>
            public void RestoreTransactions(System.Action<bool> callback) { callback(true); }
        }
    }
}
