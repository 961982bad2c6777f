// Part of the stand-in for the Unity engine: UnityEngine.Purchasing (in-app billing). The store answers unpaid:
// every purchase fails with PaymentDeclined unless a test's own call sets the stand-in switch UnityPurchasing.Paid.
using System;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum InitializationFailureReason { PurchasingUnavailable }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum PurchaseProcessingResult { Complete }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController { void InitiatePurchase(string productId); }
    public interface IExtensionProvider { }

    public class ProductDefinition { public string id { get; internal set; } }
    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public string receipt { get; internal set; }
    }
    public class PurchaseEventArgs { public Product purchasedProduct { get; internal set; } }

    public class StandardPurchasingModule { public static StandardPurchasingModule Instance() => new StandardPurchasingModule(); }

    public class ConfigurationBuilder
    {
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type) => this;
    }

    public static class UnityPurchasing
    {
        /// <summary>Stand-in only: whether the store takes the payment. False (unpaid) unless a test sets it.</summary>
        public static bool Paid;

        /// <summary>
        /// Calls OnInitialized at once, before Initialize returns, and passes null for the
        /// extensions; Unity IAP answers later with a real extension provider. The builder's
        /// products are ignored, so any id can be bought.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) => listener.OnInitialized(new Store { listener = listener }, null);

        class Store : IStoreController
        {
            internal IStoreListener listener;
            public void InitiatePurchase(string productId)
            {
                var product = new Product { definition = new ProductDefinition { id = productId } };
                if (!Paid) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                product.receipt = "stand-in receipt " + Guid.NewGuid();
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }
        }
    }
}
