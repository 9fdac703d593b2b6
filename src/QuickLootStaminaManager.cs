using UnityEngine;

/// <summary>
/// Quick-loot energy, kept like battle energy: the amount last reported refills one point per
/// interval up to the maximum.
/// </summary>
public class QuickLootStaminaManager : Singleton<QuickLootStaminaManager>
{
    [SerializeField]
    private float m_StaminaMax = 5f;
    [SerializeField]
    private float m_SecondsPerPoint = 3600f;

    private float m_Stamina;
    private float m_ReportedAt;

    public void SetQuickLootStamina(float stamina)
    {
        m_Stamina = stamina;
        m_ReportedAt = Time.realtimeSinceStartup;
    }

    public float GetQuickLootStamina()
    {
        float regained = (Time.realtimeSinceStartup - m_ReportedAt) / m_SecondsPerPoint;
        return Mathf.Min(m_StaminaMax, m_Stamina + regained);
    }

    public float GetSecondsUntilFullQuickLootStam()
    {
        return Mathf.Max(0f, (m_StaminaMax - GetQuickLootStamina()) * m_SecondsPerPoint);
    }
}
