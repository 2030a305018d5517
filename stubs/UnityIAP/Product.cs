// Stand-in for Unity IAP (UnityEngine.Purchasing): Product, ProductDefinition, ProductMetadata and
// ProductCollection as the game's scripts read them.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
        public bool enabled { get; private set; }

        internal ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
            enabled = true;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }

        internal ProductMetadata(string priceString, string title, string description, string currencyCode, decimal price)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            localizedPrice = price;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }

        /// <summary>
        /// The unified receipt `{"Store":..,"TransactionID":..,"Payload":..}`, or null when the
        /// product is not owned.
        /// </summary>
        public string receipt { get; internal set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }

        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }
    }

    public class ProductCollection
    {
        private readonly Product[] m_Products;
        private readonly Dictionary<string, Product> m_ById = new Dictionary<string, Product>();

        internal ProductCollection(Product[] products)
        {
            m_Products = products;
            foreach (Product product in products)
            {
                m_ById[product.definition.id] = product;
            }
        }

        public Product[] all
        {
            get { return m_Products; }
        }

        /// <summary>
        /// The product with this id, or null.
        /// </summary>
        public Product WithID(string id)
        {
            Product product;
            if (id != null && m_ById.TryGetValue(id, out product))
            {
                return product;
            }
            return null;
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
}
