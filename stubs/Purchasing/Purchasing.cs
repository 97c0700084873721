// Stand-in for Unity IAP (UnityEngine.Purchasing; the billing service cannot be had here): a local store that knows the products it is given and answers that none is owned.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public enum PurchaseProcessingResult { Complete, Pending }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.storeSpecificId = id; this.type = type; }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; private set; }
        public bool availableToPurchase { get; internal set; }
        /// <summary>True only once the store holds a receipt for the product.</summary>
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly Dictionary<string, Product> m_ById = new Dictionary<string, Product>();
        private readonly List<Product> m_All = new List<Product>();

        internal void Add(Product p) { m_ById[p.definition.id] = p; m_All.Add(p); }
        public Product WithID(string id) { Product p; return id != null && m_ById.TryGetValue(id, out p) ? p : null; }
        public Product[] all { get { return m_All.ToArray(); } }
    }

    public interface IPurchasingModule { }

    /// <summary>The store module; here the local store below.</summary>
    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return s_Instance; }
    }

    /// <summary>Collects the product definitions the store is initialized with.</summary>
    public class ConfigurationBuilder
    {
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool, string> callback);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        void OnInitializeFailed(InitializationFailureReason error, string message);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IDetailedStoreListener : IStoreListener
    {
        void OnPurchaseFailed(Product product, PurchaseFailureDescription failureDescription);
    }

    /// <summary>
    /// Entry point of the local store. Nothing here is owned or purchasable unless a test's own
    /// call (SetPurchasableForTest / SetOwnedForTest) says so.
    /// </summary>
    public static class UnityPurchasing
    {
        private static readonly HashSet<string> s_PurchasableForTest = new HashSet<string>();
        private static readonly HashSet<string> s_OwnedForTest = new HashSet<string>();
        private static int s_NextTransaction = 1;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null) throw new ArgumentNullException(nameof(listener));
            if (builder == null || builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable, "No products were given to the store.");
                return;
            }
            var store = new LocalStore(listener);
            foreach (ProductDefinition def in builder.products)
            {
                var p = new Product(def);
                p.availableToPurchase = true;
                if (s_OwnedForTest.Contains(def.id))
                {
                    GiveReceipt(p);
                }
                store.products.Add(p);
            }
            listener.OnInitialized(store, store);
        }

        /// <summary>Test hook: a purchase of this product will succeed.</summary>
        public static void SetPurchasableForTest(string productId) { s_PurchasableForTest.Add(productId); }

        /// <summary>Test hook: the product is owned (has a receipt) in stores initialized afterwards, and restore returns it.</summary>
        public static void SetOwnedForTest(string productId) { s_OwnedForTest.Add(productId); }

        /// <summary>Test hook: forget every test setting.</summary>
        public static void ResetForTest() { s_PurchasableForTest.Clear(); s_OwnedForTest.Clear(); }

        internal static bool IsPurchasable(string id) { return s_PurchasableForTest.Contains(id); }
        internal static bool IsOwned(string id) { return s_OwnedForTest.Contains(id); }

        internal static void GiveReceipt(Product p)
        {
            p.transactionID = "LOCAL-" + (s_NextTransaction++).ToString();
            p.receipt = "{\"Store\":\"LocalStandIn\",\"TransactionID\":\"" + p.transactionID + "\",\"Payload\":\"" + p.definition.id + "\"}";
        }

        private sealed class LocalStore : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener m_Listener;
            private Product m_Pending;

            public LocalStore(IStoreListener listener) { m_Listener = listener; }

            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(string productId)
            {
                Product p = products.WithID(productId);
                if (p == null)
                {
                    Fail(new Product(new ProductDefinition(productId, ProductType.NonConsumable)), PurchaseFailureReason.ProductUnavailable, "Unknown product.");
                    return;
                }
                InitiatePurchase(p);
            }

            public void InitiatePurchase(Product product)
            {
                if (product == null) return;
                if (m_Pending != null)
                {
                    Fail(product, PurchaseFailureReason.ExistingPurchasePending, "A purchase is already pending.");
                    return;
                }
                if (!IsPurchasable(product.definition.id))
                {
                    Fail(product, PurchaseFailureReason.PurchasingUnavailable, "Purchasing is unavailable: there is no billing service here.");
                    return;
                }
                GiveReceipt(product);
                if (m_Listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                {
                    m_Pending = product;
                }
            }

            public void ConfirmPendingPurchase(Product product)
            {
                if (product != null && m_Pending == product) m_Pending = null;
            }

            public void RestoreTransactions(Action<bool, string> callback)
            {
                bool any = false;
                foreach (Product p in products.all)
                {
                    if (IsOwned(p.definition.id))
                    {
                        if (!p.hasReceipt) GiveReceipt(p);
                        any = true;
                        m_Listener.ProcessPurchase(new PurchaseEventArgs(p));
                    }
                }
                if (callback != null)
                {
                    if (any) callback(true, null);
                    else callback(false, "Restore failed: no purchases are known to this store.");
                }
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                if (this is T ext) return ext;
                throw new ArgumentException("The store has no extension " + typeof(T).Name);
            }

            private void Fail(Product p, PurchaseFailureReason reason, string message)
            {
                // As the real store: a detailed listener hears the description, others the reason.
                var detailed = m_Listener as IDetailedStoreListener;
                if (detailed != null) detailed.OnPurchaseFailed(p, new PurchaseFailureDescription(p.definition.id, reason, message));
                else m_Listener.OnPurchaseFailed(p, reason);
            }
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public class PurchaseFailureDescription
    {
        public PurchaseFailureDescription(string productId, PurchaseFailureReason reason, string message)
        {
            this.productId = productId; this.reason = reason; this.message = message;
        }
        public string productId { get; private set; }
        public PurchaseFailureReason reason { get; private set; }
        public string message { get; private set; }
    }
}

namespace UnityEngine.Purchasing.Security
{
    /// <summary>Decodes nothing: the receipt-validation data stays hidden.</summary>
    public static class Obfuscator
    {
        public static byte[] DeObfuscate(byte[] data, int[] order, int key)
        {
            throw new NotSupportedException("Obfuscator is a stand-in: the store's validation data is not decoded here.");
        }
    }
}
