// Stand-in for the Unity engine: UnityEngine.EventSystems.PointerEventData, a mouse or touch event.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            hovered = new List<GameObject>();
            eligibleForClick = false;
            pointerId = -1;
            clickCount = 0;
        }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public int pointerId { get; set; }
        public int clickCount { get; set; }
        public bool eligibleForClick { get; set; }
        public bool dragging { get; set; }
        public InputButton button { get; set; }
        public List<GameObject> hovered;

        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }
    }
}
