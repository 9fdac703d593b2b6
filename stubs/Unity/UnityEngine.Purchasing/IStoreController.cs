// Stand-in for the Unity engine (Unity IAP): UnityEngine.Purchasing.IStoreController, what the game asks of the store once it started.
namespace UnityEngine.Purchasing
{
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }
}
