// Stand-in for the Unity engine (Unity IAP): UnityEngine.Purchasing.InitializationFailureReason, why the store could not start.
namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
        PurchasingUnavailable = 0,
        NoProductsAvailable = 1,
        AppNotKnown = 2
    }
}
