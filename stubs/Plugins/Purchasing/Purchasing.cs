// Stand-in for the Unity IAP plug-in (UnityEngine.Purchasing). The store lists the products the game
// adds, knows no prices, and answers unpaid: every purchase fails unless a test has called
// StandardPurchasingModule.testPurchaseOnce for that product.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Only Consumable is declared here; Unity IAP also has NonConsumable and Subscription.
    /// </summary>
    public enum ProductType
    {
        Consumable,
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending,
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        Unknown,
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown,
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product, string payload);
        void ConfirmPendingPurchase(Product product);
    }

    /// <summary>
    /// Empty here; Unity IAP's extension provider has GetExtension for reaching store-specific
    /// extensions.
    /// </summary>
    public interface IExtensionProvider
    {
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }

        public ProductMetadata(string isoCurrencyCode, decimal localizedPrice)
        {
            this.isoCurrencyCode = isoCurrencyCode;
            this.localizedPrice = localizedPrice;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; internal set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }

        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }
    }

    public class ProductCollection
    {
        readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();

        internal void add(Product p)
        {
            byId[p.definition.id] = p;
        }

        public Product WithID(string id)
        {
            Product p;
            return id != null && byId.TryGetValue(id, out p) ? p : null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }
    }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        internal static readonly List<string> paidOnce = new List<string>();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }

        /// <summary>
        /// For tests only: the next purchase of this product is paid and reaches ProcessPurchase
        /// with a store receipt.
        /// </summary>
        public static void testPurchaseOnce(string productId)
        {
            paidOnce.Add(productId);
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        /// <summary>
        /// The module argument is ignored here, while Unity IAP takes its stores from it.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Products confirmed by the game after ProcessPurchase, in order.</summary>
        public static readonly List<string> confirmed = new List<string>();

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener);
            foreach (ProductDefinition d in builder.definitions)
            {
                // The store has no price list.
                store.products.add(new Product(d, new ProductMetadata(string.Empty, 0m)) { availableToPurchase = true });
            }
            // Initialization succeeds here even with no products added; Unity IAP reports
            // OnInitializeFailed with NoProductsAvailable when none can be found.
            PluginRunner.later(() => listener.OnInitialized(store, store));
        }

        class Store : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            readonly ProductCollection collection = new ProductCollection();
            readonly List<Product> pending = new List<Product>();
            static readonly JsonSerializerOptions plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

            public Store(IStoreListener listener)
            {
                this.listener = listener;
            }

            public ProductCollection products
            {
                get { return collection; }
            }

            public void InitiatePurchase(Product product, string payload)
            {
                if (product == null)
                    return;
                if (pending.Contains(product))
                {
                    PluginRunner.later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                    return;
                }
                if (!StandardPurchasingModule.paidOnce.Remove(product.definition.id))
                {
                    PluginRunner.later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
                    return;
                }
                string transaction = "test." + Guid.NewGuid().ToString("N");
                string purchaseJson = JsonSerializer.Serialize(new Dictionary<string, object>
                {
                    { "orderId", transaction },
                    { "productId", product.definition.storeSpecificId },
                    { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                    { "purchaseState", 0 },
                    { "developerPayload", payload ?? string.Empty },
                    { "purchaseToken", "token." + Guid.NewGuid().ToString("N") },
                }, plain);
                // The signature is left empty, where a Google Play receipt carries the store's
                // signature of the purchase json.
                string storePayload = JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    { "json", purchaseJson },
                    { "signature", string.Empty },
                }, plain);
                product.transactionID = transaction;
                product.receipt = JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    { "Store", "GooglePlay" },
                    { "TransactionID", transaction },
                    { "Payload", storePayload },
                }, plain);
                PluginRunner.later(() =>
                {
                    if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                        pending.Add(product);
                });
            }

            public void ConfirmPendingPurchase(Product product)
            {
                if (product != null && pending.Remove(product))
                    confirmed.Add(product.definition.id);
            }
        }
    }
}
