// Stand-in for the Unity engine: UnityEngine.RectTransform, the Transform of UI objects (anchors, pivot, size).
// anchoredPosition is the x, y of localPosition here: there is no layout pass, so the anchors' reference point is the parent's pivot.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        // Local rectangle around the pivot: its size is sizeDelta plus the stretch between the anchors in the parent.
        public Rect rect
        {
            get
            {
                Vector2 size = m_SizeDelta;
                RectTransform p = parent as RectTransform;
                if (p != null)
                {
                    Vector2 parentSize = p.rect.size;
                    size += Vector2.Scale(parentSize, m_AnchorMax - m_AnchorMin);
                }
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        // The rectangle's corners in world space: bottom left, top left, top right, bottom right.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }

        internal override void CopyLocalTo(Transform other)
        {
            base.CopyLocalTo(other);
            RectTransform rt = other as RectTransform;
            if (rt != null)
            {
                rt.m_AnchorMin = m_AnchorMin;
                rt.m_AnchorMax = m_AnchorMax;
                rt.m_SizeDelta = m_SizeDelta;
                rt.m_Pivot = m_Pivot;
            }
        }
    }
}
