using UnityEngine;

namespace Core.UI
{
    /// <summary>
    /// Lays out the active children one after another (left to right, or top to bottom), each at its
    /// own size plus the spacing, and sizes this transform to hold them.
    /// </summary>
    public class UILayout : MonoBehaviour
    {
        public bool m_Vertical;
        public float m_Spacing;

        public void ApplyLayout()
        {
            RectTransform rectTransform = (RectTransform)transform;
            float position = 0f;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf)
                {
                    continue;
                }
                RectTransform childRect = (RectTransform)child;
                if (m_Vertical)
                {
                    childRect.anchoredPosition = new Vector2(childRect.anchoredPosition.x, -position);
                    position += childRect.sizeDelta.y + m_Spacing;
                }
                else
                {
                    childRect.anchoredPosition = new Vector2(position, childRect.anchoredPosition.y);
                    position += childRect.sizeDelta.x + m_Spacing;
                }
            }
            position = Mathf.Max(0f, position - m_Spacing);
            rectTransform.sizeDelta = m_Vertical
                ? new Vector2(rectTransform.sizeDelta.x, position)
                : new Vector2(position, rectTransform.sizeDelta.y);
        }
    }
}
