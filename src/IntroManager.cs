using UnityEngine;

/// <summary>
/// Plays the boss intro of a boss wave. Get is null when the battle scene has none.
/// </summary>
public class IntroManager : MonoBehaviour
{
    private static IntroManager s_Instance;
    private BattleCharacter m_Boss;

    public static IntroManager Get()
    {
        return s_Instance;
    }

    /// <summary>
    /// True when no intro is playing.
    /// </summary>
    public static bool IsFinished()
    {
        return s_Instance == null || !s_Instance.m_Playing;
    }

    private bool m_Playing;

    private void Awake()
    {
        s_Instance = this;
    }

    public void SetupBoss(BattleCharacter boss)
    {
        m_Boss = boss;
    }
}
