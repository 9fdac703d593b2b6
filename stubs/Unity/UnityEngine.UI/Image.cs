// Stand-in for the Unity engine: UnityEngine.UI.Image, a UI element showing a Sprite (held, nothing drawn).
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite m_Sprite;

        [SerializeField]
        private Type m_Type = Type.Simple;

        [SerializeField]
        private float m_FillAmount = 1f;

        private Sprite m_OverrideSprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
            set { m_OverrideSprite = value; }
        }

        public Type type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        public override Texture mainTexture
        {
            get
            {
                Sprite s = overrideSprite;
                if (s != null)
                {
                    return s.texture;
                }
                return material != null ? material.mainTexture : null;
            }
        }

        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3
        }
    }
}
