using UnityEngine;

namespace Core
{
    /// <summary>
    /// A request to load a scene from a bundle; done when the scene is loaded, or when the bundle or
    /// the scene could not be had.
    /// </summary>
    public class BundleLevelHandle
    {
        private bool m_Failed;

        public BundleLevelHandle(ABM manager, string bundle, string scene)
        {
            this.bundle = bundle;
            this.scene = scene;
        }

        public string bundle { get; private set; }
        public string scene { get; private set; }

        /// <summary>
        /// The scene load, once the bundle is in and the load started.
        /// </summary>
        public AsyncOperation operation { get; private set; }

        internal void Start(AsyncOperation sceneLoad)
        {
            operation = sceneLoad;
        }

        internal void Fail()
        {
            m_Failed = true;
        }

        public bool IsDone()
        {
            return m_Failed || (operation != null && operation.isDone);
        }
    }
}
