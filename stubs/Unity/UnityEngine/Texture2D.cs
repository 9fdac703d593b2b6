// Stand-in for the Unity engine: UnityEngine.Texture2D, an image asset (size only, no pixels).
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
