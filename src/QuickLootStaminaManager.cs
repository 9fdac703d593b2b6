using UnityEngine;

/// <summary>
/// Quick-loot energy (the user's stamina pool 2), kept like battle energy: the amount last reported,
/// or on first use what the login's pool gives (maximum less the amount used, regained since it was
/// used), refilling one point per interval up to the maximum. The maximum and interval are the
/// GSProperties "quick loot stamina max" and "quick loot stamina seconds per point" when set.
/// </summary>
public class QuickLootStaminaManager : Singleton<QuickLootStaminaManager>
{
    private const int QUICK_LOOT_STAMINA_ID = 2;

    [SerializeField]
    private float m_StaminaMax = 5f;
    [SerializeField]
    private float m_SecondsPerPoint = 3600f;

    private bool m_Reported;
    private float m_Stamina;
    private float m_ReportedAt;

    public void SetQuickLootStamina(float stamina)
    {
        m_Reported = true;
        m_Stamina = stamina;
        m_ReportedAt = Time.realtimeSinceStartup;
    }

    public float GetQuickLootStamina()
    {
        if (!m_Reported && BlitzHelper.currentUser != null && BlitzHelper.currentUser.stamina.ContainsKey(QUICK_LOOT_STAMINA_ID))
        {
            DataUsedStamina pool = BlitzHelper.currentUser.stamina[QUICK_LOOT_STAMINA_ID];
            float held = StaminaMax() - pool.used;
            float regainedSinceUse = (DBTimeHelper.GetCurrentDBTimestamp() - pool.lastUsedTS) / SecondsPerPoint();
            SetQuickLootStamina(Mathf.Max(held, Mathf.Min(StaminaMax(), held + regainedSinceUse)));
        }
        float regained = (Time.realtimeSinceStartup - m_ReportedAt) / SecondsPerPoint();
        return m_Stamina >= StaminaMax() ? m_Stamina : Mathf.Min(StaminaMax(), m_Stamina + regained);
    }

    public float GetSecondsUntilFullQuickLootStam()
    {
        return Mathf.Max(0f, (StaminaMax() - GetQuickLootStamina()) * SecondsPerPoint());
    }

    private float StaminaMax()
    {
        float max = GSProperties.ByIdAsFloat("quick loot stamina max");
        return max > 0f ? max : m_StaminaMax;
    }

    private float SecondsPerPoint()
    {
        float seconds = GSProperties.ByIdAsFloat("quick loot stamina seconds per point");
        return seconds > 0f ? seconds : m_SecondsPerPoint;
    }

    public override void Reset()
    {
        m_Reported = false;
    }
}
