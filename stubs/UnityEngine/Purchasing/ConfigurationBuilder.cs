// Stand-in for the Unity engine: UnityEngine.Purchasing's ConfigurationBuilder and StandardPurchasingModule, the list of products to sell.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return _instance;
        }
    }

    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> _products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        /// <summary>
        /// The modules passed in are ignored in this stub; in Unity they decide which store the
        /// builder is set up for.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        internal List<ProductDefinition> Definitions
        {
            get { return _products; }
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            _products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }
}
