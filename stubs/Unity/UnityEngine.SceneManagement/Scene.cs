// Stand-in for the Unity engine: UnityEngine.SceneManagement.Scene, a handle on a loaded scene (SceneData holds it).
namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        public readonly string name;
        public readonly int handle;
        public readonly int buildIndex;
        public bool loaded = true;

        public SceneData(string name, int handle, int buildIndex)
        {
            this.name = name;
            this.handle = handle;
            this.buildIndex = buildIndex;
        }
    }

    /// <summary>
    /// Unlike Unity's Scene, this stub has no IsValid, path, rootCount or GetRootGameObjects, so
    /// code that calls them will not compile against it.
    /// </summary>
    public struct Scene
    {
        internal readonly SceneData m_Data;

        internal Scene(SceneData data)
        {
            m_Data = data;
        }

        public string name
        {
            get { return m_Data != null ? m_Data.name : null; }
        }

        public int buildIndex
        {
            get { return m_Data != null ? m_Data.buildIndex : -1; }
        }

        public int handle
        {
            get { return m_Data != null ? m_Data.handle : 0; }
        }

        public bool isLoaded
        {
            get { return m_Data != null && m_Data.loaded; }
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.m_Data == b.m_Data;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.m_Data != b.m_Data;
        }

        public override bool Equals(object other)
        {
            return other is Scene && ((Scene)other).m_Data == m_Data;
        }

        public override int GetHashCode()
        {
            return handle;
        }
    }
}
