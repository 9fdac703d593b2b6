using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace Core
{
    /// <summary>
    /// Asset bundle manager for one directory of bundles on the asset server (menus, environments or
    /// characters). A bundle is fetched from the manager's address plus its name. Bundles asked for
    /// with LoadBundle come first, then the required ones (which are fetched again after a Clear),
    /// then the background queue while background downloading is allowed; at most the slot count
    /// download at once. ABMs runs Update every frame.
    /// </summary>
    public class ABM
    {
        private readonly string m_Name;
        private readonly string m_Url;
        private int m_DownloadSlotCount = 1;
        private readonly List<string> m_RequiredBundles = new List<string>();
        private readonly List<string> m_LoadRequests = new List<string>();
        private readonly List<string> m_DownloadQueue = new List<string>();
        private readonly Dictionary<string, UnityWebRequest> m_Downloads = new Dictionary<string, UnityWebRequest>();
        private readonly Dictionary<string, AssetBundle> m_LoadedBundles = new Dictionary<string, AssetBundle>();
        private readonly HashSet<string> m_FailedBundles = new HashSet<string>();
        // The asset names of every bundle fetched so far, kept after the bundle is unloaded.
        private readonly Dictionary<string, HashSet<string>> m_KnownAssets = new Dictionary<string, HashSet<string>>();
        private readonly List<BundleLevelHandle> m_SceneLoads = new List<BundleLevelHandle>();
        // Bytes of the current run of downloads: finished ones, and the size of the finished ones.
        private long m_BytesDone;
        // The size of each bundle, from the manifest the manager asks for when it is created.
        private readonly Dictionary<string, long> m_BundleSizes = new Dictionary<string, long>();
        private UnityWebRequest m_ManifestRequest;

        protected ABM(string name, string url)
        {
            m_Name = name;
            m_Url = url;
            m_ManifestRequest = UnityWebRequest.Get(url + "manifest");
            m_ManifestRequest.SendWebRequest();
        }

        /// <summary>
        /// True once the manifest of bundle sizes has arrived (or failed).
        /// </summary>
        public bool IsInitialized()
        {
            return m_ManifestRequest == null;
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
                m_FailedBundles.Remove(bundle);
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
            if (!m_DownloadQueue.Contains(bundle) && !m_LoadedBundles.ContainsKey(bundle))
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
            return m_LoadedBundles.ContainsKey(bundle);
        }

        /// <summary>
        /// True when the bundle's download failed; it is tried again when asked for again.
        /// </summary>
        public bool IsAssetBundleFailed(string bundle)
        {
            return m_FailedBundles.Contains(bundle);
        }

        /// <summary>
        /// The loaded bundle, or null.
        /// </summary>
        public AssetBundle GetLoadedBundle(string bundle)
        {
            AssetBundle loaded;
            m_LoadedBundles.TryGetValue(bundle, out loaded);
            return loaded;
        }

        /// <summary>
        /// True while a required bundle is neither loaded nor failed.
        /// </summary>
        public bool IsDownloadingRequiredBundles()
        {
            foreach (string bundle in m_RequiredBundles)
            {
                if (!m_LoadedBundles.ContainsKey(bundle) && !m_FailedBundles.Contains(bundle))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True while a bundle asked for by LoadBundle or a scene load is not finished.
        /// </summary>
        public bool IsLoading()
        {
            return m_LoadRequests.Count > 0 || m_SceneLoads.Count > 0;
        }

        /// <summary>
        /// True while any download is running or waiting, background ones included.
        /// </summary>
        public bool HasDownloadsPending()
        {
            return m_Downloads.Count > 0 || m_LoadRequests.Count > 0 || m_DownloadQueue.Count > 0 || IsDownloadingRequiredBundles();
        }

        /// <summary>
        /// Asks for the bundle; it loads on a later frame.
        /// </summary>
        public void LoadBundle(string bundle)
        {
            ABMs.EnsureRunner();
            if (m_LoadedBundles.ContainsKey(bundle) || m_LoadRequests.Contains(bundle))
            {
                return;
            }
            m_FailedBundles.Remove(bundle);
            m_LoadRequests.Add(bundle);
        }

        public BundleListHandle LoadBundleList(List<string> bundles)
        {
            foreach (string bundle in bundles)
            {
                LoadBundle(bundle);
            }
            return new BundleListHandle(this, bundles);
        }

        /// <summary>
        /// Loads the bundle, then the scene in it on top of the open scenes.
        /// </summary>
        public BundleLevelHandle LoadSceneAsync(string bundle, string scene)
        {
            LoadBundle(bundle);
            BundleLevelHandle handle = new BundleLevelHandle(this, bundle, scene);
            m_SceneLoads.Add(handle);
            return handle;
        }

        /// <summary>
        /// The asset from a loaded bundle. A bundle not loaded yet is asked for, and null returned.
        /// </summary>
        public T LoadAsset<T>(string bundle, string asset) where T : class
        {
            AssetBundle loaded = GetLoadedBundle(bundle);
            if (loaded == null)
            {
                Debug.LogError("ABM " + m_Name + ": bundle " + bundle + " is not loaded, asset " + asset);
                LoadBundle(bundle);
                return null;
            }
            if (!loaded.Contains(asset))
            {
                Debug.LogError("ABM " + m_Name + ": bundle " + bundle + " has no asset " + asset);
                return null;
            }
            return loaded.LoadAsset(asset, typeof(T)) as T;
        }

        /// <summary>
        /// The loaded bundle holding the asset, or null.
        /// </summary>
        public AssetBundle FindLoadedBundleOf(string asset)
        {
            foreach (AssetBundle loaded in m_LoadedBundles.Values)
            {
                if (loaded.Contains(asset))
                {
                    return loaded;
                }
            }
            return null;
        }

        /// <summary>
        /// The name of a bundle fetched before that holds the asset, or null.
        /// </summary>
        public string FindKnownBundleOf(string asset)
        {
            foreach (KeyValuePair<string, HashSet<string>> known in m_KnownAssets)
            {
                if (known.Value.Contains(asset))
                {
                    return known.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// Unloads the loaded bundles, so they are loaded again when next needed; failed ones are
        /// tried again. Required bundles are fetched again at once.
        /// </summary>
        public void Clear()
        {
            m_FailedBundles.Clear();
            foreach (AssetBundle loaded in m_LoadedBundles.Values)
            {
                loaded.Unload(false);
            }
            m_LoadedBundles.Clear();
        }

        /// <summary>
        /// Stops the downloads and unloads everything (restart).
        /// </summary>
        public void Shutdown()
        {
            foreach (UnityWebRequest request in m_Downloads.Values)
            {
                request.Abort();
                request.Dispose();
            }
            m_Downloads.Clear();
            m_LoadRequests.Clear();
            m_DownloadQueue.Clear();
            m_SceneLoads.Clear();
            Clear();
        }

        /// <summary>
        /// Bytes fetched and bytes to fetch in the current run of downloads, added to the totals.
        /// A running download's size is known from its progress.
        /// </summary>
        public void AddBytes(ref long downloaded, ref long total)
        {
            downloaded += m_BytesDone;
            total += m_BytesDone;
            foreach (KeyValuePair<string, UnityWebRequest> download in m_Downloads)
            {
                downloaded += (long)download.Value.downloadedBytes;
                total += BundleSize(download.Key);
            }
            foreach (string bundle in m_LoadRequests)
            {
                if (!m_Downloads.ContainsKey(bundle))
                {
                    total += BundleSize(bundle);
                }
            }
        }

        private long BundleSize(string bundle)
        {
            long size;
            return m_BundleSizes.TryGetValue(bundle, out size) ? size : 0;
        }

        /// <summary>
        /// Finishes the downloads that are done, starts the next ones and the scene loads whose
        /// bundle is in.
        /// </summary>
        public void Update(bool backgroundAllowed)
        {
            if (m_ManifestRequest != null && m_ManifestRequest.isDone)
            {
                if (m_ManifestRequest.result == UnityWebRequest.Result.Success)
                {
                    JsonConvert.PopulateObject(m_ManifestRequest.downloadHandler.text, m_BundleSizes);
                }
                else
                {
                    Debug.LogError("ABM " + m_Name + ": no bundle manifest: " + m_ManifestRequest.error);
                }
                m_ManifestRequest.Dispose();
                m_ManifestRequest = null;
            }

            List<string> finished = new List<string>();
            foreach (KeyValuePair<string, UnityWebRequest> download in m_Downloads)
            {
                if (download.Value.isDone)
                {
                    finished.Add(download.Key);
                }
            }
            foreach (string bundle in finished)
            {
                Finish(bundle, m_Downloads[bundle]);
                m_Downloads.Remove(bundle);
            }

            string next;
            while (m_Downloads.Count < m_DownloadSlotCount && (next = NextBundle(backgroundAllowed)) != null)
            {
                if (m_Downloads.Count == 0 && finished.Count == 0)
                {
                    // A new run of downloads: the byte counter starts again.
                    m_BytesDone = 0;
                }
                UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle(m_Url + next);
                request.SendWebRequest();
                m_Downloads.Add(next, request);
                m_DownloadQueue.Remove(next);
            }

            UpdateSceneLoads();
        }

        private void Finish(string bundle, UnityWebRequest request)
        {
            m_LoadRequests.Remove(bundle);
            AssetBundle loaded = null;
            if (request.result == UnityWebRequest.Result.Success)
            {
                m_BytesDone += (long)request.downloadedBytes;
                loaded = DownloadHandlerAssetBundle.GetContent(request);
            }
            if (loaded == null)
            {
                Debug.LogError("ABM " + m_Name + ": bundle " + bundle + " failed: " + request.error);
                m_FailedBundles.Add(bundle);
            }
            else
            {
                m_LoadedBundles[bundle] = loaded;
                m_KnownAssets[bundle] = new HashSet<string>(loaded.GetAllAssetNames(), StringComparer.OrdinalIgnoreCase);
            }
            request.Dispose();
        }

        private string NextBundle(bool backgroundAllowed)
        {
            foreach (string bundle in m_LoadRequests)
            {
                if (!m_Downloads.ContainsKey(bundle))
                {
                    return bundle;
                }
            }
            foreach (string bundle in m_RequiredBundles)
            {
                if (!m_Downloads.ContainsKey(bundle) && !m_LoadedBundles.ContainsKey(bundle) && !m_FailedBundles.Contains(bundle))
                {
                    return bundle;
                }
            }
            if (backgroundAllowed)
            {
                m_DownloadQueue.RemoveAll(bundle => m_LoadedBundles.ContainsKey(bundle));
                foreach (string bundle in m_DownloadQueue)
                {
                    if (!m_Downloads.ContainsKey(bundle))
                    {
                        return bundle;
                    }
                }
            }
            return null;
        }

        // One scene at a time, in the order asked, once its bundle is in. A bundle that failed or
        // lacks the scene ends the load with an error, as Unity does.
        private void UpdateSceneLoads()
        {
            while (m_SceneLoads.Count > 0)
            {
                BundleLevelHandle handle = m_SceneLoads[0];
                if (handle.operation != null)
                {
                    if (!handle.operation.isDone)
                    {
                        return;
                    }
                    m_SceneLoads.RemoveAt(0);
                    continue;
                }
                if (m_FailedBundles.Contains(handle.bundle))
                {
                    handle.Fail();
                    m_SceneLoads.RemoveAt(0);
                    continue;
                }
                AssetBundle loaded = GetLoadedBundle(handle.bundle);
                if (loaded == null)
                {
                    if (!m_LoadRequests.Contains(handle.bundle))
                    {
                        LoadBundle(handle.bundle);
                    }
                    return;
                }
                if (!HasScene(loaded, handle.scene))
                {
                    Debug.LogError("ABM " + m_Name + ": bundle " + handle.bundle + " has no scene " + handle.scene);
                    handle.Fail();
                    m_SceneLoads.RemoveAt(0);
                    continue;
                }
                handle.Start(SceneManager.LoadSceneAsync(handle.scene, LoadSceneMode.Additive));
            }
        }

        private static bool HasScene(AssetBundle bundle, string scene)
        {
            foreach (string path in bundle.GetAllScenePaths())
            {
                if (path == scene || System.IO.Path.GetFileNameWithoutExtension(path) == scene)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
