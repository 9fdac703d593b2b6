// Stand-in for the Unity engine: UnityEngine.Behaviour, a component that can be enabled or disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        // A script gets OnEnable/OnDisable when this changes while its object is active.
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null)
                {
                    PlayerLoop.UpdateState(mb);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy && !isDestroyed; }
        }
    }
}
