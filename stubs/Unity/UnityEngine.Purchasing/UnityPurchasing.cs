// Stand-in for the Unity engine (Unity IAP): UnityEngine.Purchasing.UnityPurchasing, which starts the store. The store is the
// billing stand-in (StandInStore): it answers on a later frame, as Unity IAP does through its "Unity IAP" object.
namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        internal static IStoreListener listener { get; private set; }
        internal static ConfigurationBuilder builder { get; private set; }

        // Answers OnInitialized with the registered products, or OnInitializeFailed when none was registered.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            UnityPurchasing.listener = listener;
            UnityPurchasing.builder = builder;
            StandInStore.Start(listener, builder.products);
        }
    }
}
