// Stand-in for the Unity engine: UnityEngine.Camera. Nothing is rendered; screen/world conversions use an orthographic view.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public Rect pixelRect
        {
            get
            {
                if (targetTexture != null)
                {
                    return new Rect(0f, 0f, targetTexture.width, targetTexture.height);
                }
                return new Rect(0f, 0f, Screen.width, Screen.height);
            }
        }

        public float aspect
        {
            get
            {
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
        }

        /// <summary>
        /// Always maps screen points orthographically, even when orthographic is false, unlike
        /// Unity, which uses a perspective projection then; with orthographicSize 5 and a screen
        /// 1080 pixels high, one pixel is 10/1080 world units.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect r = pixelRect;
            float unitsPerPixel = r.height > 0f ? orthographicSize * 2f / r.height : 0f;
            Vector3 local = new Vector3((position.x - r.width / 2f) * unitsPerPixel, (position.y - r.height / 2f) * unitsPerPixel, position.z);
            return transform.TransformPoint(local);
        }
    }
}
