// Stand-in for the Unity engine: UnityEngine.UI.LayoutElement, size hints for layout groups (held; there is no layout pass).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }
}
