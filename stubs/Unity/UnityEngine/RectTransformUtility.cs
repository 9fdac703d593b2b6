// Stand-in for the Unity engine: UnityEngine.RectTransformUtility, screen-space tests on UI rectangles.
// Without a camera (overlay canvas) world x, y are screen pixels.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return RectangleContainsScreenPoint(rect, screenPoint, null);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (rect == null)
            {
                return false;
            }
            Vector3 world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            if (cam != null)
            {
                world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            }
            Vector3 local = rect.InverseTransformPoint(world);
            return rect.rect.Contains(new Vector2(local.x, local.y));
        }
    }
}
