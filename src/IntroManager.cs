using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the boss intro of a boss wave. Get is null when the battle scene has none.
/// </summary>
public class IntroManager : MonoBehaviour
{
    private static IntroManager s_Instance;
    private BattleCharacter m_Boss;
    private bool m_Playing;

    public float introDuration = 2.0f;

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

    private void Awake()
    {
        s_Instance = this;
    }

    private void OnDestroy()
    {
        if (s_Instance == this)
        {
            s_Instance = null;
        }
    }

    /// <summary>
    /// The last boss set up; its intro plays when its wave starts.
    /// </summary>
    public void SetupBoss(BattleCharacter boss)
    {
        m_Boss = boss;
    }

    public void PlayBossIntro(BattleCharacter boss)
    {
        m_Boss = boss;
        StartCoroutine(PlayIntro());
    }

    private IEnumerator PlayIntro()
    {
        m_Playing = true;
        Debug.Log("Boss intro: " + m_Boss.character.id + " (" + Mathf.RoundToInt(m_Boss.character.maxHP) + " HP)");
        yield return new WaitForSeconds(introDuration);
        m_Playing = false;
    }
}
