// Stand-in for the Unity engine (Unity IAP): UnityEngine.Purchasing.PurchaseProcessingResult, what the game answers to a purchase.
namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete = 0,
        Pending = 1
    }
}
