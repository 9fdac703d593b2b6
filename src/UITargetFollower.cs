/*
 * Keeps this object on top of a target rect: each frame it takes the target's world position.
 */
using UnityEngine;

public class UITargetFollower : MonoBehaviour
{
    private RectTransform m_Target;

    public void SetTargetRectTransform(RectTransform target)
    {
        m_Target = target;
        Follow();
    }

    private void LateUpdate()
    {
        Follow();
    }

    private void Follow()
    {
        if (m_Target != null)
        {
            transform.position = m_Target.position;
        }
    }
}
