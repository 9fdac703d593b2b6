// Stand-in for the Unity engine: UnityEngine.Networking.UnityWebRequestAssetBundle, a GET whose reply becomes an AssetBundle.
namespace UnityEngine.Networking
{
    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri)
        {
            return GetAssetBundle(uri, 0u, 0u);
        }

        public static UnityWebRequest GetAssetBundle(string uri, uint crc)
        {
            return GetAssetBundle(uri, 0u, crc);
        }

        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, version, crc), null);
        }
    }
}
