// Stand-in for the Unity engine: UnityEngine.Collider and the shapes the game reads (no physics).
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        /// <summary>
        /// Ignores rotation and assumes the capsule runs along local Y, unlike Unity, whose
        /// world-axis box encloses the rotated capsule along its set direction.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(center), new Vector3(radius * 2f * s.x, height * s.y, radius * 2f * s.z));
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(center), new Vector3(radius * 2f * s.x, radius * 2f * s.y, radius * 2f * s.z));
            }
        }
    }
}
