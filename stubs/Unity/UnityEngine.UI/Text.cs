// Stand-in for the Unity engine: UnityEngine.UI.Text, a UI label (text held, nothing drawn).
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField]
        protected string m_Text = "";

        [SerializeField]
        private int m_FontSize = 14;

        private TextGenerator m_TextCache;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public TextGenerator cachedTextGenerator
        {
            get
            {
                if (m_TextCache == null)
                {
                    m_TextCache = new TextGenerator(() => m_Text, Capacity);
                }
                return m_TextCache;
            }
        }

        // The characters that fit the label's rect at the rough measure below; -1 for a label with no size.
        private int Capacity()
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null || rt.rect.width <= 0f || rt.rect.height <= 0f)
            {
                return -1;
            }
            return Mathf.FloorToInt(rt.rect.width / (m_FontSize * 0.5f)) * Mathf.FloorToInt(rt.rect.height / (m_FontSize * 1.2f));
        }

        // A rough measure without a font: half the font size per character, one line.
        public virtual float preferredWidth
        {
            get { return m_Text.Length * m_FontSize * 0.5f; }
        }

        public virtual float preferredHeight
        {
            get { return m_FontSize * 1.2f * (m_Text.Split('\n').Length); }
        }
    }
}
