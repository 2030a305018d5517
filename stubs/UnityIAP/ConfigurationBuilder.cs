// Stand-in for Unity IAP (UnityEngine.Purchasing): StandardPurchasingModule, ConfigurationBuilder
// and UnityPurchasing.Initialize, which starts the stand-in store (see StandInStore).
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule : IPurchasingModule
    {
        private static StandardPurchasingModule s_Instance;

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            if (s_Instance == null)
            {
                s_Instance = new StandardPurchasingModule();
            }
            return s_Instance;
        }

        /// <summary>
        /// The stand-in store speaks Google Play: its receipts say "GooglePlay".
        /// </summary>
        public AppStore appStore
        {
            get { return AppStore.GooglePlay; }
        }
    }

    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();
        private readonly StandInAppleConfiguration m_AppleConfiguration = new StandInAppleConfiguration();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// Adds a product; a second product with an id already added is ignored.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException("Product id must not be empty", "id");
            }

            foreach (ProductDefinition definition in m_Products)
            {
                if (definition.id == id)
                {
                    return this;
                }
            }

            m_Products.Add(new ProductDefinition(id, id, type));
            return this;
        }

        public T Configure<T>() where T : IStoreConfiguration
        {
            if (m_AppleConfiguration is T)
            {
                return (T)(object)m_AppleConfiguration;
            }
            return default(T);
        }

        internal List<ProductDefinition> Products
        {
            get { return m_Products; }
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Starts the stand-in store with the builder's products. It answers at once:
        /// OnInitialized with every product available and unowned (no receipt), or
        /// OnInitializeFailed(NoProductsAvailable) when the builder holds no product.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }
            if (builder == null)
            {
                throw new ArgumentNullException("builder");
            }

            if (builder.Products.Count == 0)
            {
                StandInStore.Log("initialisation failed: no products were configured");
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }

            Product[] products = new Product[builder.Products.Count];
            for (int i = 0; i < products.Length; i++)
            {
                products[i] = new Product(builder.Products[i], StandInStore.PlaceholderMetadata(builder.Products[i]));
                products[i].availableToPurchase = true;
            }

            StandInStoreController controller = new StandInStoreController(listener, new ProductCollection(products));
            StandInStore.Log("initialised with " + products.Length + " product(s), none owned");
            listener.OnInitialized(controller, new StandInExtensionProvider());
        }
    }
}
