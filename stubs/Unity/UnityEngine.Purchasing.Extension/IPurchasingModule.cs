// Stand-in for the Unity engine (Unity IAP): UnityEngine.Purchasing.Extension.IPurchasingModule, a store back end.
namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}
