// Stand-in for the Unity engine (Unity IAP): UnityEngine.Purchasing.UnityPurchasing, which starts the store. The listener and products are
// stored; the store's answers (the billing stand-in, which answers unpaid) come with a later issue.
namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        internal static IStoreListener listener { get; private set; }
        internal static ConfigurationBuilder builder { get; private set; }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            UnityPurchasing.listener = listener;
            UnityPurchasing.builder = builder;
        }
    }
}
