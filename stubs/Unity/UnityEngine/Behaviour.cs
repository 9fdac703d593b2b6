// Stand-in for the Unity engine: UnityEngine.Behaviour, a component that can be enabled or disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        // OnEnable/OnDisable are the frame loop's business (a later issue); this only stores the state.
        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy && !isDestroyed; }
        }
    }
}
