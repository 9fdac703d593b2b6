using System.Collections.Generic;

namespace Core
{
    /// <summary>
    /// The asset bundle managers, by directory name.
    /// </summary>
    public static class ABMs
    {
        private static readonly Dictionary<string, ABM> s_Managers = new Dictionary<string, ABM>();
        private static bool s_BackgroundDownloadingAllowed = true;

        public static ABM Add(ABM manager)
        {
            s_Managers[manager.name] = manager;
            return manager;
        }

        public static bool Initialized()
        {
            return s_Managers.Count > 0;
        }

        public static bool Exists(string name)
        {
            return s_Managers.ContainsKey(name);
        }

        public static ABM Get(string name)
        {
            ABM manager;
            s_Managers.TryGetValue(name, out manager);
            return manager;
        }

        public static void SetBackgroundDownloadingAllowed(bool allowed)
        {
            s_BackgroundDownloadingAllowed = allowed;
        }

        public static bool IsDownloadingRequiredBundles()
        {
            foreach (ABM manager in s_Managers.Values)
            {
                if (manager.IsDownloadingRequiredBundles())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True while a bundle is being loaded; loading completes as it is asked for.
        /// </summary>
        public static bool IsLoading()
        {
            return false;
        }

        public static void GetBytes(ref long downloaded, ref long total)
        {
            downloaded = 0;
            total = 0;
            foreach (ABM manager in s_Managers.Values)
            {
                manager.AddBytes(ref downloaded, ref total);
            }
        }

        /// <summary>
        /// Fraction of the bytes fetched, 1 when there is nothing to fetch.
        /// </summary>
        public static float GetProgress()
        {
            long downloaded = 0;
            long total = 0;
            GetBytes(ref downloaded, ref total);
            return total > 0 ? (float)downloaded / total : 1f;
        }

        /// <summary>
        /// Unloads the loaded bundles of every manager.
        /// </summary>
        public static void Clear()
        {
            foreach (ABM manager in s_Managers.Values)
            {
                manager.Clear();
            }
        }

        /// <summary>
        /// Drops every manager (on restart).
        /// </summary>
        public static void Reset()
        {
            s_Managers.Clear();
            s_BackgroundDownloadingAllowed = true;
        }
    }
}
