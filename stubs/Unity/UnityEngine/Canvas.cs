// Stand-in for the Unity engine: UnityEngine.Canvas, the root of a UI hierarchy.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;

        // There is no layout pass to force.
        public static void ForceUpdateCanvases()
        {
        }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }
}
