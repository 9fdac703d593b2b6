using UnityEngine;

/// <summary>
/// One of the user's stamina pools: the amount the server last reported, or on first use what the login's
/// pool gives (maximum less the amount used, regained since it was used), refilling one point per interval
/// up to the maximum. A refill may take it above the maximum. The maximum and interval are the named
/// GSProperties when set, else the defaults.
/// </summary>
public class StaminaPool
{
    private readonly int m_PoolID;
    private readonly string m_MaxProperty;
    private readonly float m_DefaultMax;
    private readonly string m_SecondsProperty;
    private readonly float m_DefaultSecondsPerPoint;

    private bool m_Reported;
    private float m_Stamina;
    private float m_ReportedAt;

    public StaminaPool(int poolID, string maxProperty, float defaultMax, string secondsProperty, float defaultSecondsPerPoint)
    {
        m_PoolID = poolID;
        m_MaxProperty = maxProperty;
        m_DefaultMax = defaultMax;
        m_SecondsProperty = secondsProperty;
        m_DefaultSecondsPerPoint = defaultSecondsPerPoint;
    }

    public void Set(float stamina)
    {
        m_Reported = true;
        m_Stamina = stamina;
        m_ReportedAt = Time.realtimeSinceStartup;
    }

    /// <summary>The amount now; the first call without a report reads the login's pool (and hands it to report).</summary>
    public float Get(System.Action<float> report)
    {
        if (!m_Reported && BlitzHelper.currentUser != null && BlitzHelper.currentUser.stamina.ContainsKey(m_PoolID))
        {
            DataUsedStamina pool = BlitzHelper.currentUser.stamina[m_PoolID];
            float held = Max() - pool.used;
            float regainedSinceUse = (DBTimeHelper.GetCurrentDBTimestamp() - pool.lastUsedTS) / SecondsPerPoint();
            report(Mathf.Max(held, Mathf.Min(Max(), held + regainedSinceUse)));
        }
        float regained = (Time.realtimeSinceStartup - m_ReportedAt) / SecondsPerPoint();
        return m_Stamina >= Max() ? m_Stamina : Mathf.Min(Max(), m_Stamina + regained);
    }

    public float Max()
    {
        float max = GSProperties.ByIdAsFloat(m_MaxProperty);
        return max > 0f ? max : m_DefaultMax;
    }

    public float SecondsUntilFull(float stamina)
    {
        return Mathf.Max(0f, (Max() - stamina) * SecondsPerPoint());
    }

    private float SecondsPerPoint()
    {
        float seconds = GSProperties.ByIdAsFloat(m_SecondsProperty);
        return seconds > 0f ? seconds : m_DefaultSecondsPerPoint;
    }

    public void Reset()
    {
        m_Reported = false;
    }
}
