using UnityEngine;

/// <summary>
/// Plays a unit's death: dying for deathTime seconds, then dead until UndoDeath.
/// </summary>
public class DeathEffects2 : MonoBehaviour
{
    public float deathTime = 1.0f;

    private bool m_Dead;
    private float m_DyingUntil;

    public void StartDeath()
    {
        if (!m_Dead)
        {
            m_Dead = true;
            m_DyingUntil = Time.time + deathTime;
        }
    }

    public bool IsDying()
    {
        return m_Dead && Time.time < m_DyingUntil;
    }

    public bool IsDead()
    {
        return m_Dead;
    }

    public void UndoDeath()
    {
        m_Dead = false;
        m_DyingUntil = 0f;
    }
}
