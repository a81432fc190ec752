// Stand-in for Unity IAP (UnityEngine.Purchasing): an unpaid store. Initialize reports the configured products without receipts; every purchase fails.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
    }

    public enum PurchaseProcessingResult
    {
        Complete,
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined,
    }

    /// <summary>
    /// No values here, and this stub never calls OnInitializeFailed, unlike Unity IAP, whose enum
    /// names failure reasons such as PurchasingUnavailable and NoProductsAvailable.
    /// </summary>
    public enum InitializationFailureReason
    {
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
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public class ProductDefinition
    {
        public string id { get; }

        public ProductDefinition(string id)
        {
            this.id = id;
        }
    }

    public class ProductMetadata
    {
        // The stand-in store has no price list.
        public string localizedPriceString { get; } = string.Empty;
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        // Nothing is ever paid for, so no product has a receipt.
        public bool hasReceipt { get { return receipt != null; } }
        public string receipt { get; }
        public string transactionID { get; }

        public Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public override string ToString()
        {
            return "Product " + definition.id;
        }
    }

    public class ProductCollection
    {
        private readonly Product[] m_all;

        public ProductCollection(Product[] all)
        {
            m_all = all;
        }

        public Product[] all { get { return m_all; } }

        public Product WithID(string id)
        {
            foreach (Product product in m_all)
            {
                if (product.definition.id == id)
                {
                    return product;
                }
            }
            return null;
        }
    }

    // The unpaid store never processes a purchase, so none is made.
    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
    }

    public class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule s_instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return s_instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// The type argument is dropped, so a product here carries only its id, unlike Unity IAP,
        /// whose ProductDefinition keeps the type.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            m_products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Reports the configured products, none with a receipt, on a later frame.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in builder.m_products)
            {
                products.Add(new Product(definition));
            }
            StoreController controller = new StoreController(listener, new ProductCollection(products.ToArray()));
            EngineHost.Post(() => listener.OnInitialized(controller, new ExtensionProvider()));
        }

        private class ExtensionProvider : IExtensionProvider
        {
        }

        private class StoreController : IStoreController
        {
            private readonly IStoreListener m_listener;

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                m_listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            // The answer comes on a later frame: a failure (unpaid).
            public void InitiatePurchase(Product product)
            {
                EngineHost.Post(() => m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }
        }
    }
}
