// Stand-in for the Unity engine: UnityEngine.Caching, the cache of downloaded asset bundles (empty here).
namespace UnityEngine
{
    public static class Caching
    {
        public static long spaceOccupied
        {
            get { return 0L; }
        }

        public static bool ClearCache()
        {
            return true;
        }
    }
}
