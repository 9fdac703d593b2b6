// Stand-in for the Unity engine: UnityEngine.CanvasGroup, alpha and interactivity of a UI subtree.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}
