using UnityEngine;

/// <summary>
/// Keeps an object over its origin: at the origin plus the offset, pushed out by the distance.
/// </summary>
public class Billboard : MonoBehaviour
{
    public Transform m_Origin;
    public Vector3 m_OffsetFromOrigin;
    public float m_DistanceFromOrigin;

    private void LateUpdate()
    {
        if (m_Origin != null)
        {
            transform.position = m_Origin.position + m_OffsetFromOrigin;
        }
    }
}
