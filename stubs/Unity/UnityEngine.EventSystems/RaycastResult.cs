// Stand-in for the Unity engine: UnityEngine.EventSystems.RaycastResult, a UI object under a screen point.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
        public float distance;
        public int index;
        public int depth;
        public Vector2 screenPosition;

        public void Clear()
        {
            gameObject = null;
            module = null;
            distance = 0f;
            index = 0;
            depth = 0;
            screenPosition = Vector2.zero;
        }
    }
}
