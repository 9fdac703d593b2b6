// Stand-in for the Unity engine (Unity IAP): UnityEngine.Purchasing.StandardPurchasingModule, the module for the platform's own store.
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule : IPurchasingModule
    {
        private static StandardPurchasingModule s_Instance;

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            if (s_Instance == null)
            {
                s_Instance = new StandardPurchasingModule();
            }
            return s_Instance;
        }
    }
}
