using System;
using System.Collections.Generic;

namespace Core
{
    /// <summary>
    /// Asset bundle manager for one directory of bundles on the asset server (menus, environments or
    /// characters). It keeps which bundles are required before play, which download in the
    /// background, and which are loaded. Fetching a bundle needs the engine's asset bundles and the
    /// network, which a later issue joins.
    /// </summary>
    public class ABM
    {
        private readonly string m_Name;
        private readonly string m_Url;
        private int m_DownloadSlotCount = 1;
        private readonly List<string> m_RequiredBundles = new List<string>();
        private readonly List<string> m_DownloadQueue = new List<string>();
        private readonly HashSet<string> m_LoadedBundles = new HashSet<string>();

        protected ABM(string name, string url)
        {
            m_Name = name;
            m_Url = url;
        }

        public string name
        {
            get { return m_Name; }
        }

        public bool IsSimulationMode()
        {
            return false;
        }

        public void SetDownloadSlotCount(int count)
        {
            m_DownloadSlotCount = Math.Max(1, count);
        }

        public void SetBundleRequired(string bundle)
        {
            if (!m_RequiredBundles.Contains(bundle))
            {
                m_RequiredBundles.Add(bundle);
            }
        }

        public void SetBundlesRequired(List<string> bundles)
        {
            foreach (string bundle in bundles)
            {
                SetBundleRequired(bundle);
            }
        }

        public void AddBundleToDownloadQueue(string bundle)
        {
            if (!m_DownloadQueue.Contains(bundle) && !m_LoadedBundles.Contains(bundle))
            {
                m_DownloadQueue.Add(bundle);
            }
        }

        public void AddBundlesToDownloadQueue(List<string> bundles)
        {
            foreach (string bundle in bundles)
            {
                AddBundleToDownloadQueue(bundle);
            }
        }

        public bool IsAssetBundleLoaded(string bundle)
        {
            return m_LoadedBundles.Contains(bundle);
        }

        /// <summary>
        /// True while a required bundle is not loaded yet.
        /// </summary>
        public bool IsDownloadingRequiredBundles()
        {
            foreach (string bundle in m_RequiredBundles)
            {
                if (!m_LoadedBundles.Contains(bundle))
                {
                    return true;
                }
            }
            return false;
        }

        public void LoadBundle(string bundle)
        {
            if (m_LoadedBundles.Contains(bundle))
            {
                return;
            }
            throw new NotImplementedException();
        }

        public BundleListHandle LoadBundleList(List<string> bundles)
        {
            foreach (string bundle in bundles)
            {
                LoadBundle(bundle);
            }
            return new BundleListHandle(this, bundles);
        }

        public BundleLevelHandle LoadSceneAsync(string bundle, string scene)
        {
            LoadBundle(bundle);
            return new BundleLevelHandle(this, bundle, scene);
        }

        public T LoadAsset<T>(string bundle, string asset) where T : class
        {
            LoadBundle(bundle);
            throw new NotImplementedException();
        }

        /// <summary>
        /// Forgets the loaded bundles, so they are loaded again when next needed.
        /// </summary>
        public void Clear()
        {
            m_LoadedBundles.Clear();
        }

        /// <summary>
        /// Bytes fetched and bytes to fetch, added to the totals.
        /// </summary>
        public void AddBytes(ref long downloaded, ref long total)
        {
        }
    }
}
