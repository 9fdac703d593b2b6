using UnityEngine;
using UnityEngine.UI;

namespace Core.UI
{
    /// <summary>
    /// Sizes this transform's width to its text's preferred width plus padding.
    /// </summary>
    public class UISizeFromText : MonoBehaviour
    {
        public Text m_Text;
        public float m_Padding;

        public void SetSizeFromText()
        {
            RectTransform rectTransform = (RectTransform)transform;
            rectTransform.sizeDelta = new Vector2(m_Text.preferredWidth + m_Padding, rectTransform.sizeDelta.y);
        }
    }
}
