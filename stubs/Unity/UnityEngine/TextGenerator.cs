// Stand-in for the Unity engine: UnityEngine.TextGenerator, what laid out a Text. No font: the visible characters are
// those that fit the label's size at the rough measure of Text (a label with no size shows its whole text).
namespace UnityEngine
{
    public sealed class TextGenerator
    {
        private readonly System.Func<string> m_Text;
        private readonly System.Func<int> m_Capacity;

        internal TextGenerator(System.Func<string> text, System.Func<int> capacity)
        {
            m_Text = text;
            m_Capacity = capacity;
        }

        /// <summary>What fits the label: its capacity, or the text's length when the label has no size.</summary>
        public int characterCountVisible
        {
            get
            {
                int capacity = m_Capacity();
                string t = m_Text();
                return capacity >= 0 ? capacity : t == null ? 0 : t.Length;
            }
        }
    }
}
