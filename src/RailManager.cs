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

    /// <summary>
    /// A wave listed in m_BossWaves, or one whose enemies include a boss.
    /// </summary>
    public bool IsBossWave(int wave)
    {
        return m_BossWaves.Contains(wave)
            || (BattleInitData.enemies != null && wave >= 0 && wave < BattleInitData.enemies.Count
                && System.Array.Exists(BattleInitData.enemies[wave], x => x != null && x.bossType == BossType.Boss));
    }

    /// <summary>
    /// Plays the boss intro of the current wave's boss.
    /// </summary>
    public void SetupBossIntro()
    {
        BattleManager battleManager = BattleManager.Instance();
        IntroManager intro = IntroManager.Get();
        if (battleManager == null || intro == null || !battleManager.characterManager.enemies.ContainsKey(battleManager.currentWave))
        {
            return;
        }
        foreach (BattleCharacter enemy in battleManager.characterManager.enemies[battleManager.currentWave].Values)
        {
            if (enemy != null && enemy.character.bossType == BossType.Boss)
            {
                intro.PlayBossIntro(enemy);
                return;
            }
        }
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
