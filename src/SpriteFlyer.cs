using UnityEngine;

/// <summary>
/// A reward icon that flies from where it was earned to its counter in the top bar, then disappears.
/// </summary>
public class SpriteFlyer : MonoBehaviour
{
    public enum FlyerAnimType
    {
        /// <summary>Pops up at the start point, then flies to the target.</summary>
        BurstAndFlyToPoint
    }

    private const float BURST_DURATION = 0.3f;
    private const float FLY_DURATION = 0.7f;

    private FlyerAnimType m_AnimType;
    private RectTransform m_Target;
    private Vector3 m_Start;
    private float m_Time;

    /// <summary>
    /// Starts a stamina icon at spawn flying to target.
    /// </summary>
    public static SpriteFlyer CreateStaminaFlyingSprite(FlyerAnimType animType, Transform spawn, RectTransform target)
    {
        GameObject flyerObject = new GameObject("StaminaFlyer");
        flyerObject.transform.SetParent(spawn, false);
        SpriteFlyer flyer = flyerObject.AddComponent<SpriteFlyer>();
        flyer.m_AnimType = animType;
        flyer.m_Target = target;
        flyer.m_Start = spawn.position;
        return flyer;
    }

    private void Update()
    {
        m_Time += Time.deltaTime;
        if (m_Time < BURST_DURATION)
        {
            transform.localScale = Vector3.one * Mathf.Lerp(0f, 1f, m_Time / BURST_DURATION);
            return;
        }
        float t = Mathf.Clamp01((m_Time - BURST_DURATION) / FLY_DURATION);
        transform.position = Vector3.Lerp(m_Start, m_Target.position, t);
        if (t >= 1f)
        {
            Destroy(gameObject);
        }
    }
}
