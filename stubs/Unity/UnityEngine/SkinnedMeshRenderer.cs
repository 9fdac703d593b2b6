// Stand-in for the Unity engine: UnityEngine.SkinnedMeshRenderer, the renderer of an animated mesh.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
    }
}
