// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that initialises at once, gives each product a
// price string and declines every purchase as unpaid (PurchaseFailureReason.PaymentDeclined -> OnPurchaseFailed).
// Only a test's own call, StandIn.acceptNextPurchase = true (StandIn.Purchasing.cs), makes it accept the next
// purchase (-> ProcessPurchase). Written from the game's calls (IAP_Manager and the two purchase dialogs).
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        UserCancelled,
        PaymentDeclined,
        Unknown
    }

    // the stand-in never fails to initialise
    public enum InitializationFailureReason
    {
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        /// <summary>
        /// Both module arguments are ignored here, whereas Unity IAP builds its store configuration
        /// from the modules it is given.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// The product type is dropped and only the id is kept, whereas Unity IAP stores the type
        /// in the product's definition.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new Product(id));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }

        internal ProductDefinition(string id)
        {
            this.id = id;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }

        internal ProductMetadata(string localizedPriceString)
        {
            this.localizedPriceString = localizedPriceString;
        }
    }

    public class Product
    {
        // the price the stand-in store lists for every product
        internal const string StandInPrice = "$0.99";

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }

        internal Product(string id)
        {
            definition = new ProductDefinition(id);
            metadata = new ProductMetadata(StandInPrice);
        }
    }

    public class ProductCollection
    {
        private readonly List<Product> list;

        internal ProductCollection(List<Product> list)
        {
            this.list = list;
        }

        public Product WithID(string id)
        {
            return list.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IExtensionProvider
    {
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, new ProductCollection(builder.products));
            listener.OnInitialized(store, store);
        }
    }

    // the store behind the stand-in: declines every purchase unless a test set StandIn.acceptNextPurchase
    internal class StandInStore : IStoreController, IExtensionProvider
    {
        private readonly IStoreListener listener;

        public ProductCollection products { get; private set; }

        internal StandInStore(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public void InitiatePurchase(string productId)
        {
            var product = products.WithID(productId);
            if (StandIn.acceptNextPurchase)
            {
                StandIn.acceptNextPurchase = false;
                // The listener's result is discarded, so returning Pending changes nothing here;
                // in Unity IAP a Pending result leaves the purchase open until the game confirms
                // it.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            else
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}
