namespace Core
{
    /// <summary>
    /// A request to load one asset by name from whichever bundle holds it; done once the asset is
    /// there, or once no bundle can give it (the asset is then null).
    /// </summary>
    public class BundleAssetHandle<T> : DMBundleUtil.IPendingAsset where T : class
    {
        private readonly string m_Name;
        private T m_Asset;
        private bool m_Done;

        public BundleAssetHandle(string asset)
        {
            m_Name = asset;
        }

        public string assetName
        {
            get { return m_Name; }
        }

        /// <summary>
        /// Tries to finish the request; true once done.
        /// </summary>
        public bool Poll()
        {
            if (!m_Done)
            {
                m_Done = DMBundleUtil.TryLoadAsset<T>(m_Name, out m_Asset);
            }
            return m_Done;
        }

        /// <summary>
        /// True while it waits for an asset in no bundle fetched so far.
        /// </summary>
        public bool IsSearching()
        {
            return !m_Done && DMBundleUtil.FindKnownBundle(m_Name) == null;
        }

        public bool IsDone()
        {
            return Poll();
        }

        public T GetAsset()
        {
            Poll();
            return m_Asset;
        }
    }
}
