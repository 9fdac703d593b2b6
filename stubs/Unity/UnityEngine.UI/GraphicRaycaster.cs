// Stand-in for the Unity engine: UnityEngine.UI.GraphicRaycaster, finds the Graphics of its Canvas under a screen point.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {

        public override Camera eventCamera
        {
            get
            {
                Canvas c = GetComponent<Canvas>();
                return c != null && c.renderMode != RenderMode.ScreenSpaceOverlay ? c.worldCamera : null;
            }
        }

        // Graphics later in the hierarchy are drawn on top, so they get a greater depth.
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Graphic[] graphics = GetComponentsInChildren<Graphic>();
            Camera cam = eventCamera;
            for (int i = 0; i < graphics.Length; i++)
            {
                Graphic g = graphics[i];
                if (!g.raycastTarget || !g.isActiveAndEnabled)
                {
                    continue;
                }
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam))
                {
                    continue;
                }
                RaycastResult r = new RaycastResult();
                r.gameObject = g.gameObject;
                r.module = this;
                r.index = resultAppendList.Count;
                r.depth = i;
                r.screenPosition = eventData.position;
                resultAppendList.Add(r);
            }
        }
    }
}
