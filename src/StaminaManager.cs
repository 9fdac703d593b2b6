using UnityEngine;

/// <summary>
/// Battle energy: the amount the server last reported, refilling one point per interval up to the
/// maximum.
/// </summary>
public class StaminaManager : Singleton<StaminaManager>
{
    [SerializeField]
    private float m_StaminaMax = 30f;
    [SerializeField]
    private float m_SecondsPerPoint = 300f;

    private float m_Stamina;
    private float m_ReportedAt;

    public void SetStamina(float stamina)
    {
        m_Stamina = stamina;
        m_ReportedAt = Time.realtimeSinceStartup;
    }

    public float GetStamina()
    {
        float regained = (Time.realtimeSinceStartup - m_ReportedAt) / m_SecondsPerPoint;
        return Mathf.Min(m_StaminaMax, m_Stamina + regained);
    }

    public float GetStaminaMax()
    {
        return m_StaminaMax;
    }

    public float GetSecondsUntilFullStam()
    {
        return Mathf.Max(0f, (m_StaminaMax - GetStamina()) * m_SecondsPerPoint);
    }
}
