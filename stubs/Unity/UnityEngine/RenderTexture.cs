// Stand-in for the Unity engine: UnityEngine.RenderTexture, a texture a camera renders into (nothing is rendered).
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public int depth { get; set; }
        public bool isCreated { get; private set; }

        public bool Create()
        {
            isCreated = true;
            return true;
        }

        public void Release()
        {
            isCreated = false;
        }
    }
}
