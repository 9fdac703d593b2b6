// Stand-in for the Unity engine: UnityEngine.Material, shader settings (colours and textures held by property name).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_Floats = new Dictionary<string, float>(source.m_Floats);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Color GetColor(string name)
        {
            Color c;
            return m_Colors.TryGetValue(name, out c) ? c : Color.white;
        }

        public void SetColor(string name, Color value)
        {
            m_Colors[name] = value;
        }

        public Texture GetTexture(string name)
        {
            Texture t;
            return m_Textures.TryGetValue(name, out t) ? t : null;
        }

        public void SetTexture(string name, Texture value)
        {
            m_Textures[name] = value;
        }

        public float GetFloat(string name)
        {
            float f;
            return m_Floats.TryGetValue(name, out f) ? f : 0f;
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }
    }
}
