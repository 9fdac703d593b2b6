// Stand-in for the Unity engine (Unity IAP): UnityEngine.Purchasing.ProductDefinition, a product's ids and kind.
namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public ProductDefinition(string id, ProductType type) : this(id, id, type)
        {
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }
}
