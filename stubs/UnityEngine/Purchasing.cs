// Stand-in for Unity IAP (UnityEngine.Purchasing), reduced to what the game's Purchaser uses:
// the products are declared on a ConfigurationBuilder, UnityPurchasing.Initialize hands the
// listener a store controller, and InitiatePurchase answers through the listener. The store is
// unpaid: every purchase fails with PaymentDeclined, unless a test has set ApproveNextPurchase.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined,
        ProductUnavailable
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly Dictionary<string, Product> products = new Dictionary<string, Product>();

        public static ConfigurationBuilder Instance(IPurchasingModule first) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products[id] = new Product { definition = new ProductDefinition { id = id } };
            return this;
        }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// For tests only; nothing in the game or the player sets it. When true, the next purchase
        /// is paid (ProcessPurchase) and it goes back to false; otherwise purchases are declined.
        /// </summary>
        public static bool ApproveNextPurchase;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            listener.OnInitialized(new StoreController(listener, builder.products));
        }

        private class StoreController : IStoreController
        {
            private readonly IStoreListener listener;
            private readonly Dictionary<string, Product> products;

            internal StoreController(IStoreListener listener, Dictionary<string, Product> products)
            {
                this.listener = listener;
                this.products = products;
            }

            public void InitiatePurchase(string productId)
            {
                if (!products.TryGetValue(productId, out Product product))
                {
                    listener.OnPurchaseFailed(new Product { definition = new ProductDefinition { id = productId } }, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (!ApproveNextPurchase)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                ApproveNextPurchase = false;
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }
        }
    }
}
