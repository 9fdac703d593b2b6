namespace Core
{
    /// <summary>
    /// A request to load one asset; done once the asset is there.
    /// </summary>
    public class BundleAssetHandle<T> where T : class
    {
        private T m_Asset;
        private bool m_Done;

        public void SetAsset(T asset)
        {
            m_Asset = asset;
            m_Done = true;
        }

        public bool IsDone()
        {
            return m_Done;
        }

        public T GetAsset()
        {
            return m_Asset;
        }
    }
}
