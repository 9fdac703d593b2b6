// Stand-in for the Unity engine: UnityEngine.AssetBundleRequest, an asset loaded from a bundle (done at once here).
namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset)
        {
            this.asset = asset;
        }

        public Object asset { get; private set; }
    }
}
