using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of a map prefab: the standing places (rails) of the heroes and of each enemy group, the
/// boss waves, and the movement between groups.
/// </summary>
public class RailManager : MonoBehaviour
{
    public string m_MapID;
    public List<Transform> m_HeroPositions = new List<Transform>();
    public List<Transform> m_EnemyPositions = new List<Transform>();
    public List<int> m_BossWaves = new List<int>();
    public float m_MovementTime = 1.0f;
    public CharacterMovementController m_PlayerMovementController;

    public Transform GetHeroPosition(int teamIndex)
    {
        return teamIndex >= 0 && teamIndex < m_HeroPositions.Count ? m_HeroPositions[teamIndex] : transform;
    }

    public Transform GetEnemyPosition(int group, int index)
    {
        return index >= 0 && index < m_EnemyPositions.Count ? m_EnemyPositions[index] : transform;
    }

    /// <summary>
    /// Starts the walk to the given group; returns how long it takes.
    /// </summary>
    public float StartOpponentMovement(int group)
    {
        return group == 0 ? 0f : m_MovementTime;
    }

    public bool IsBossWave(int wave)
    {
        return m_BossWaves.Contains(wave);
    }

    public void SetupBossIntro()
    {
    }

    /// <summary>
    /// Delayed heroes walk in from off screen; returns how long it takes.
    /// </summary>
    public float EnterFromOffscreen()
    {
        return m_MovementTime;
    }

    public CharacterMovementController GetPlayerMovementController()
    {
        if (m_PlayerMovementController == null)
        {
            m_PlayerMovementController = gameObject.AddComponent<CharacterMovementController>();
        }
        return m_PlayerMovementController;
    }
}
