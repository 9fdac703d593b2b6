// Stand-in for the Unity engine (Unity IAP): UnityEngine.Purchasing.ProductCollection, the store's products by id.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ProductCollection
    {
        private readonly List<Product> m_Products;

        internal ProductCollection(List<Product> products)
        {
            m_Products = products;
        }

        public Product[] all
        {
            get { return m_Products.ToArray(); }
        }

        public Product WithID(string id)
        {
            return m_Products.Find(p => p.definition.id == id);
        }
    }
}
