namespace Core
{
    /// <summary>
    /// A request to load a scene from a bundle; done when the bundle is loaded.
    /// </summary>
    public class BundleLevelHandle
    {
        private readonly ABM m_Manager;
        private readonly string m_Bundle;
        private readonly string m_Scene;

        public BundleLevelHandle(ABM manager, string bundle, string scene)
        {
            m_Manager = manager;
            m_Bundle = bundle;
            m_Scene = scene;
        }

        public bool IsDone()
        {
            return m_Manager.IsAssetBundleLoaded(m_Bundle);
        }
    }
}
