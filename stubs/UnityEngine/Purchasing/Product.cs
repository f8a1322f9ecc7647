// Stand-in for the Unity engine: UnityEngine.Purchasing's Product, its definition and its store metadata.
namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Only Consumable exists in this stub; Unity's ProductType also has NonConsumable and
    /// Subscription.
    /// </summary>
    public enum ProductType
    {
        Consumable
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }

        public string storeSpecificId { get; private set; }

        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; private set; }

        public string localizedTitle { get; private set; }

        public string localizedDescription { get; private set; }

        public string isoCurrencyCode { get; private set; }

        public decimal localizedPrice { get; private set; }
    }

    /// <summary>
    /// Unity's Product also carries availableToPurchase and transactionID, which this stub lacks.
    /// </summary>
    public class Product
    {
        public Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; private set; }

        /// <summary>
        /// The store's receipt of the last paid purchase, or null.
        /// </summary>
        public string receipt { get; internal set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }
    }

    public class ProductCollection
    {
        public ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product[] all { get; private set; }

        public Product WithID(string id)
        {
            foreach (Product product in all)
            {
                if (product.definition.id == id)
                {
                    return product;
                }
            }
            return null;
        }
    }
}
