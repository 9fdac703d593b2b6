using UnityEngine;

/// <summary>
/// Bounces the scale of its target transforms; the team select shows and hides the targets.
/// </summary>
public class ScaleBounce : MonoBehaviour
{
    public Transform[] m_TargetTransforms;
    public float m_Amount = 0.05f;
    public float m_Speed = 4f;

    private void Update()
    {
        float scale = 1f + Mathf.Sin(Time.time * m_Speed) * m_Amount;
        foreach (Transform target in m_TargetTransforms)
        {
            target.localScale = new Vector3(scale, scale, 1f);
        }
    }
}
