// Stand-in for the Unity engine: UnityEngine.UI.RawImage, a UI element showing a Texture (held, nothing drawn).
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        [SerializeField]
        private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        public override Texture mainTexture
        {
            get { return m_Texture; }
        }
    }
}
