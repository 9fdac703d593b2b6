// Stand-in for the Unity engine (Unity IAP): UnityEngine.Purchasing.ConfigurationBuilder, the products the game registers with the store.
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();

        private ConfigurationBuilder(IPurchasingModule module)
        {
            this.module = module;
        }

        public IPurchasingModule module { get; private set; }

        public List<ProductDefinition> products
        {
            get { return m_Products; }
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder(first);
        }

        // A product registered twice is kept once.
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (m_Products.Exists(p => p.id == id))
            {
                return this;
            }
            m_Products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }
}
