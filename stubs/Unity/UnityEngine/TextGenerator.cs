// Stand-in for the Unity engine: UnityEngine.TextGenerator, what laid out a Text (no layout: every character counts as visible).
namespace UnityEngine
{
    public sealed class TextGenerator
    {
        private readonly System.Func<string> m_Text;

        internal TextGenerator(System.Func<string> text)
        {
            m_Text = text;
        }

        public int characterCount
        {
            get { string t = m_Text(); return t == null ? 0 : t.Length + 1; }
        }

        public int characterCountVisible
        {
            get { string t = m_Text(); return t == null ? 0 : t.Length; }
        }
    }
}
