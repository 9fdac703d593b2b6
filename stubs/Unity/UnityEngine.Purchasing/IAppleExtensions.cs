// Stand-in for the Unity engine (Unity IAP): UnityEngine.Purchasing.IAppleExtensions, the App Store's own requests.
using System;

namespace UnityEngine.Purchasing
{
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }
}
