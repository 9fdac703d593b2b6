// Stand-in for the Unity engine: UnityEngine.Renderer, what draws a mesh (materials held, nothing drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];

        public bool enabled { get; set; } = true;

        public Material[] materials
        {
            get { return m_Materials; }
            set { m_Materials = value ?? new Material[0]; }
        }

        public Material material
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = new Material[] { value }; }
        }
    }
}
