using System.Collections.Generic;
using Core;
using UnityEngine;

/// <summary>
/// Loads game assets by name, whichever bundle holds them. Ready once initialized and the required
/// bundles are in. An asset is found in the loaded bundles; an asynchronous load also loads a bundle
/// fetched before that held it, or waits for the download queues to bring a bundle that holds it.
/// </summary>
public static class DMBundleUtil
{
    /// <summary>
    /// An asynchronous asset load still waiting.
    /// </summary>
    internal interface IPendingAsset
    {
        bool Poll();
        bool IsSearching();
    }

    private static bool s_Initialized;
    private static readonly List<IPendingAsset> s_Pending = new List<IPendingAsset>();

    public static void Initialize()
    {
        s_Initialized = true;
    }

    public static bool IsInitialized()
    {
        return s_Initialized && !ABMs.IsDownloadingRequiredBundles();
    }

    /// <summary>
    /// The asset from a loaded bundle; null (with a warning) when no loaded bundle holds it.
    /// </summary>
    public static T LoadAsset<T>(string asset) where T : class
    {
        AssetBundle bundle = FindLoadedBundle(asset);
        if (bundle == null)
        {
            Debug.LogWarning("DMBundleUtil.LoadAsset: no loaded bundle holds " + asset);
            return null;
        }
        return bundle.LoadAsset(asset, typeof(T)) as T;
    }

    public static BundleAssetHandle<T> LoadAssetAsync<T>(string asset) where T : class
    {
        BundleAssetHandle<T> handle = new BundleAssetHandle<T>(asset);
        if (!handle.Poll())
        {
            ABMs.EnsureRunner();
            s_Pending.Add(handle);
        }
        return handle;
    }

    /// <summary>
    /// True once the bundle holding the asset is loaded.
    /// </summary>
    public static bool IsAssetsBundleLoaded(string asset)
    {
        return FindLoadedBundle(asset) != null;
    }

    /// <summary>
    /// One step of an asynchronous load: true when done, with the asset, or null when no bundle
    /// can give it.
    /// </summary>
    internal static bool TryLoadAsset<T>(string asset, out T result) where T : class
    {
        result = null;
        AssetBundle bundle = FindLoadedBundle(asset);
        if (bundle != null)
        {
            result = bundle.LoadAsset(asset, typeof(T)) as T;
            return true;
        }
        ABM owner;
        string known = FindKnownBundle(asset, out owner);
        if (known != null && !owner.IsAssetBundleFailed(known))
        {
            owner.LoadBundle(known);
            return false;
        }
        if (known == null && ABMs.HasDownloadsPending())
        {
            return false;
        }
        Debug.LogError("DMBundleUtil.LoadAssetAsync: no bundle gives " + asset);
        return true;
    }

    internal static string FindKnownBundle(string asset)
    {
        ABM owner;
        return FindKnownBundle(asset, out owner);
    }

    private static string FindKnownBundle(string asset, out ABM owner)
    {
        foreach (ABM manager in ABMs.All())
        {
            string bundle = manager.FindKnownBundleOf(asset);
            if (bundle != null)
            {
                owner = manager;
                return bundle;
            }
        }
        owner = null;
        return null;
    }

    private static AssetBundle FindLoadedBundle(string asset)
    {
        if (string.IsNullOrEmpty(asset))
        {
            return null;
        }
        foreach (ABM manager in ABMs.All())
        {
            AssetBundle bundle = manager.FindLoadedBundleOf(asset);
            if (bundle != null)
            {
                return bundle;
            }
        }
        return null;
    }

    internal static void Update()
    {
        s_Pending.RemoveAll(pending => pending.Poll());
    }

    internal static bool IsLoading()
    {
        return s_Pending.Count > 0;
    }

    internal static bool IsSearching()
    {
        return s_Pending.Exists(pending => pending.IsSearching());
    }

    internal static void Reset()
    {
        s_Pending.Clear();
        s_Initialized = false;
    }
}
