using System.Collections.Generic;

namespace Core
{
    /// <summary>
    /// A request to load several bundles; done when each is loaded or failed.
    /// </summary>
    public class BundleListHandle
    {
        private readonly ABM m_Manager;
        private readonly List<string> m_Bundles;

        public BundleListHandle(ABM manager, List<string> bundles)
        {
            m_Manager = manager;
            m_Bundles = new List<string>(bundles);
        }

        public bool IsDone()
        {
            foreach (string bundle in m_Bundles)
            {
                if (!m_Manager.IsAssetBundleLoaded(bundle) && !m_Manager.IsAssetBundleFailed(bundle))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
