using System.Collections.Generic;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// The asset bundle managers by name ("menus", "env", "chars"). A persistent object runs their
    /// downloads every frame; background downloads pause while the big loading screen is up.
    /// </summary>
    public static class ABMs
    {
        private static readonly Dictionary<string, ABM> s_Managers = new Dictionary<string, ABM>();
        private static bool s_BackgroundDownloadingAllowed = true;
        private static Runner s_Runner;

        /// <summary>
        /// Runs the managers' downloads each frame.
        /// </summary>
        private class Runner : MonoBehaviour
        {
            private void Update()
            {
                ABMs.Update();
            }
        }

        public static ABM Add(ABM manager)
        {
            s_Managers[manager.name] = manager;
            EnsureRunner();
            return manager;
        }

        internal static void EnsureRunner()
        {
            if (s_Runner == null)
            {
                GameObject go = new GameObject("ABMs");
                Object.DontDestroyOnLoad(go);
                s_Runner = go.AddComponent<Runner>();
            }
        }

        public static bool Initialized()
        {
            foreach (ABM manager in s_Managers.Values)
            {
                if (!manager.IsInitialized())
                {
                    return false;
                }
            }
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

        public static IEnumerable<ABM> All()
        {
            return s_Managers.Values;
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
        /// True while a bundle, scene or asset asked for is still loading.
        /// </summary>
        public static bool IsLoading()
        {
            foreach (ABM manager in s_Managers.Values)
            {
                if (manager.IsLoading())
                {
                    return true;
                }
            }
            return DMBundleUtil.IsLoading();
        }

        /// <summary>
        /// True while any manager has a download running or waiting.
        /// </summary>
        public static bool HasDownloadsPending()
        {
            foreach (ABM manager in s_Managers.Values)
            {
                if (manager.HasDownloadsPending())
                {
                    return true;
                }
            }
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
        /// The loaded bundle of that name in any manager, or null.
        /// </summary>
        public static AssetBundle GetLoadedBundle(string bundle)
        {
            foreach (ABM manager in s_Managers.Values)
            {
                AssetBundle loaded = manager.GetLoadedBundle(bundle);
                if (loaded != null)
                {
                    return loaded;
                }
            }
            return null;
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
        /// Stops and drops every manager (on restart).
        /// </summary>
        public static void Reset()
        {
            foreach (ABM manager in s_Managers.Values)
            {
                manager.Shutdown();
            }
            s_Managers.Clear();
            s_BackgroundDownloadingAllowed = true;
            if (s_Runner != null)
            {
                Object.Destroy(s_Runner.gameObject);
            }
            s_Runner = null;
            DMBundleUtil.Reset();
        }

        private static void Update()
        {
            // A search for an asset in no known bundle fetches the background queue even while
            // background downloads are paused.
            bool backgroundAllowed = s_BackgroundDownloadingAllowed || DMBundleUtil.IsSearching();
            foreach (ABM manager in new List<ABM>(s_Managers.Values))
            {
                manager.Update(backgroundAllowed);
            }
            DMBundleUtil.Update();
        }
    }
}
