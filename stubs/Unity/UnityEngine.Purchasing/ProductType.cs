// Stand-in for the Unity engine (Unity IAP): UnityEngine.Purchasing.ProductType, the kinds of in-app product.
namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable = 0,
        NonConsumable = 1,
        Subscription = 2
    }
}
