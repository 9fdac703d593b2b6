// Stand-in for the Unity engine (Unity IAP): UnityEngine.Purchasing.IExtensionProvider and IStoreExtension, the store-specific parts.
namespace UnityEngine.Purchasing
{
    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }
}
