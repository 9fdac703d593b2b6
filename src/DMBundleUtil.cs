using Core;

/// <summary>
/// Loads game assets by name, whichever bundle holds them. Ready once initialized and the required
/// bundles are in. Finding an asset's bundle needs the bundle listings, which a later issue joins.
/// </summary>
public static class DMBundleUtil
{
    private static bool s_Initialized;

    public static void Initialize()
    {
        s_Initialized = true;
    }

    public static bool IsInitialized()
    {
        return s_Initialized && !ABMs.IsDownloadingRequiredBundles();
    }

    public static T LoadAsset<T>(string asset) where T : class
    {
        throw new System.NotImplementedException();
    }

    public static BundleAssetHandle<T> LoadAssetAsync<T>(string asset) where T : class
    {
        BundleAssetHandle<T> handle = new BundleAssetHandle<T>();
        handle.SetAsset(LoadAsset<T>(asset));
        return handle;
    }

    /// <summary>
    /// True once the bundle holding the asset is loaded.
    /// </summary>
    public static bool IsAssetsBundleLoaded(string asset)
    {
        throw new System.NotImplementedException();
    }
}
