// Stand-in for Unity IAP (UnityEngine.Purchasing; the billing service cannot be had here): a local store that knows the products it is given and answers that none is owned.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }

    public enum InitializationFailureReason { NoProductsAvailable }

    public enum PurchaseFailureReason { }

    public enum PurchaseProcessingResult { Complete }

    public class ProductDefinition
    {
        public ProductDefinition(string id) { this.id = id; }
        public string id { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; private set; }
        /// <summary>No purchase is known to this store, so no product has a receipt.</summary>
        public bool hasReceipt { get { return false; } }
        public string receipt { get { return null; } }
    }

    public class ProductCollection
    {
        private readonly Dictionary<string, Product> m_ById = new Dictionary<string, Product>();

        internal void Add(Product p) { m_ById[p.definition.id] = p; }
        public Product WithID(string id) { Product p; return id != null && m_ById.TryGetValue(id, out p) ? p : null; }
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
        public static ConfigurationBuilder Instance(IPurchasingModule first) { return new ConfigurationBuilder(); }

        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();

        /// <summary>
        /// The type argument is dropped. Unity IAP's ProductDefinition keeps the product type, but
        /// this one holds only the id.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public class PurchaseEventArgs
    {
        /// <summary>
        /// This is never set, so it is always null here. In Unity IAP it is the product that was
        /// bought.
        /// </summary>
        public Product purchasedProduct { get; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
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
        void OnInitializeFailed(InitializationFailureReason error, string message);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IDetailedStoreListener : IStoreListener
    {
    }

    /// <summary>Entry point of the local store. Nothing here is owned or purchasable.</summary>
    public static class UnityPurchasing
    {
        /// <summary>
        /// The listener is answered before this call returns. Unity IAP instead reports
        /// initialization later, once the store has replied.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null) throw new ArgumentNullException(nameof(listener));
            if (builder == null || builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable, "No products were given to the store.");
                return;
            }
            var store = new LocalStore();
            foreach (ProductDefinition def in builder.products)
            {
                store.products.Add(new Product(def));
            }
            listener.OnInitialized(store, store);
        }

        private sealed class LocalStore : IStoreController, IExtensionProvider, IAppleExtensions
        {
            public ProductCollection products { get; } = new ProductCollection();

            /// <summary>
            /// This fails at once through the callback. Unity IAP on Apple platforms asks the App
            /// Store and calls back when that finishes.
            /// </summary>
            public void RestoreTransactions(Action<bool, string> callback)
            {
                if (callback != null) callback(false, "Restore failed: no purchases are known to this store.");
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                if (this is T ext) return ext;
                throw new ArgumentException("The store has no extension " + typeof(T).Name);
            }
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public class PurchaseFailureDescription
    {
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
