using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A hero's experience bar on the reward screen: shows a level's progress and can count up to a
/// new experience total, reporting each level reached.
/// </summary>
public class RewardXPBar : MonoBehaviour
{
    public Image m_Fill;
    public float m_AnimationDuration = 1f;

    public event Action<int> OnLevelUp;

    private int m_CurrentLevel;
    private int m_CurrentExp;

    public int GetCurrentLevel()
    {
        return m_CurrentLevel;
    }

    public void ShowExp(Character character, int exp)
    {
        m_CurrentExp = exp;
        m_CurrentLevel = GSLevelExperience.levelFromExperience(character.rarity, exp);
        m_Fill.fillAmount = LevelFraction(character.rarity, m_CurrentLevel, exp);
    }

    /// <summary>
    /// Counts the bar from the hero's experience before the reward up to newExp over the
    /// animation duration, reporting each level reached on the way.
    /// </summary>
    public void ShowExpGainAnimated(Character character, int newExp)
    {
        ShowExp(character, character.GetExperience());
        StartCoroutine(AnimateExp(character.rarity, m_CurrentExp, newExp));
    }

    private IEnumerator AnimateExp(int rarity, int fromExp, int toExp)
    {
        float elapsed = 0f;
        while (m_CurrentExp < toExp)
        {
            elapsed += Time.deltaTime;
            float t = m_AnimationDuration > 0f ? Mathf.Clamp01(elapsed / m_AnimationDuration) : 1f;
            m_CurrentExp = Mathf.RoundToInt(Mathf.Lerp(fromExp, toExp, t));
            int level = GSLevelExperience.levelFromExperience(rarity, m_CurrentExp);
            while (m_CurrentLevel < level)
            {
                m_CurrentLevel++;
                if (OnLevelUp != null)
                {
                    OnLevelUp(m_CurrentLevel);
                }
            }
            m_Fill.fillAmount = LevelFraction(rarity, m_CurrentLevel, m_CurrentExp);
            yield return null;
        }
    }

    private static float LevelFraction(int rarity, int level, int exp)
    {
        int toNext = GSLevelExperience.toNext(level, rarity);
        return toNext > 0 ? Mathf.Clamp01((float)(exp - GSLevelExperience.total(level, rarity)) / toNext) : 1f;
    }
}
