using UnityEngine;

/// <summary>
/// Battle energy (the user's stamina pool 1): the amount the server last reported, or on first use
/// what the login's pool gives (maximum less the amount used, regained since it was used), refilling
/// one point per interval up to the maximum. A refill may take it above the maximum. The maximum and
/// interval are the GSProperties "stamina max" and "stamina seconds per point" when set. A new amount
/// is shown in the village header.
/// </summary>
public class StaminaManager : Singleton<StaminaManager>
{
    private const int PVE_STAMINA_ID = 1;

    [SerializeField]
    private float m_StaminaMax = 30f;
    [SerializeField]
    private float m_SecondsPerPoint = 300f;

    private bool m_Reported;
    private float m_Stamina;
    private float m_ReportedAt;

    public void SetStamina(float stamina)
    {
        m_Reported = true;
        m_Stamina = stamina;
        m_ReportedAt = Time.realtimeSinceStartup;
        if (VillageManager.Instance != null && VillageManager.Instance.m_villageMain != null)
        {
            VillageManager.Instance.m_villageMain.StaminaUpdated(stamina, GetStaminaMax());
        }
    }

    public float GetStamina()
    {
        if (!m_Reported && BlitzHelper.currentUser != null && BlitzHelper.currentUser.stamina.ContainsKey(PVE_STAMINA_ID))
        {
            DataUsedStamina pool = BlitzHelper.currentUser.stamina[PVE_STAMINA_ID];
            float held = GetStaminaMax() - pool.used;
            float regainedSinceUse = (DBTimeHelper.GetCurrentDBTimestamp() - pool.lastUsedTS) / SecondsPerPoint();
            SetStamina(Mathf.Max(held, Mathf.Min(GetStaminaMax(), held + regainedSinceUse)));
        }
        float regained = (Time.realtimeSinceStartup - m_ReportedAt) / SecondsPerPoint();
        return m_Stamina >= GetStaminaMax() ? m_Stamina : Mathf.Min(GetStaminaMax(), m_Stamina + regained);
    }

    public float GetStaminaMax()
    {
        float max = GSProperties.ByIdAsFloat("stamina max");
        return max > 0f ? max : m_StaminaMax;
    }

    public float GetSecondsUntilFullStam()
    {
        return Mathf.Max(0f, (GetStaminaMax() - GetStamina()) * SecondsPerPoint());
    }

    private float SecondsPerPoint()
    {
        float seconds = GSProperties.ByIdAsFloat("stamina seconds per point");
        return seconds > 0f ? seconds : m_SecondsPerPoint;
    }

    public override void Reset()
    {
        m_Reported = false;
    }
}
