// Stand-in for Unity IAP (UnityEngine.Purchasing): an unpaid store. Initialize reports the configured products without receipts; every purchase fails unless a test switches TestPurchasesSucceed on.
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

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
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
        public ProductType type { get; }

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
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
        public bool hasReceipt { get { return receipt != null; } }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }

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

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public override string ToString()
        {
            return "PurchaseEventArgs " + purchasedProduct;
        }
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

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            m_products.RemoveAll(p => p.id == id);
            m_products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Test switch: false (the default) makes every purchase fail as unpaid; a test may set it true so that
        // purchases succeed. Nothing in the game or the host sets it.
        public static bool TestPurchasesSucceed = false;

        private static int s_transactionCount = 0;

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

            // The answer comes on a later frame: a failure (unpaid), or with the test switch on, a purchase.
            public void InitiatePurchase(Product product)
            {
                EngineHost.Post(() =>
                {
                    if (!TestPurchasesSucceed || product == null)
                    {
                        m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                        return;
                    }
                    s_transactionCount++;
                    product.transactionID = "test-transaction-" + s_transactionCount;
                    product.receipt = "test-receipt-" + product.definition.id;
                    m_listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }
        }
    }
}
