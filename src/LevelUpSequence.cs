/*
 * The level-up animation shown by menu_UserLevelPopup: the new level, the rewards the level gave
 * and the features it unlocks (GSLevelUnlock rows marked visible). PlaySequence animates for a
 * fixed time; FinshAnimation jumps to its end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpSequence : MonoBehaviour
{
    private static readonly float SEQUENCE_DURATION = 2f;

    [SerializeField] private Text m_LevelText;
    [SerializeField] private Transform m_RewardParent;
    [SerializeField] private Transform m_UnlockParent;
    [SerializeField] private Text m_UnlockTextPrefab;

    private readonly List<GameObject> m_Entries = new List<GameObject>();
    private Coroutine m_Animation;
    private bool m_IsAnimating;

    public void Init(int level)
    {
        m_LevelText.text = level.ToString();
    }

    /// <summary>
    /// Removes the rewards and unlocks of the previous level.
    /// </summary>
    public void Reset()
    {
        foreach (GameObject entry in m_Entries)
        {
            Destroy(entry);
        }
        m_Entries.Clear();
    }

    public void AddReward(listItem_GenericItem reward)
    {
        reward.transform.SetParent(m_RewardParent, false);
        m_Entries.Add(reward.gameObject);
    }

    public void PopulateUnlocks(int level)
    {
        foreach (string feature in GSLevelUnlock.GetUnlocksForLevel(level))
        {
            Text unlock = Instantiate(m_UnlockTextPrefab, m_UnlockParent, false);
            LocUtil.LocalizeAndAssignText(unlock, GSLevelUnlock.LocStringForFeature(feature));
            m_Entries.Add(unlock.gameObject);
        }
    }

    public void PlaySequence(int level)
    {
        m_LevelText.text = level.ToString();
        m_Animation = StartCoroutine(Animate());
    }

    public bool IsAnimating()
    {
        return m_IsAnimating;
    }

    public void FinshAnimation()
    {
        if (m_Animation != null)
        {
            StopCoroutine(m_Animation);
            m_Animation = null;
        }
        m_IsAnimating = false;
    }

    public void Close()
    {
        FinshAnimation();
        Destroy(gameObject);
    }

    private IEnumerator Animate()
    {
        m_IsAnimating = true;
        yield return new WaitForSeconds(SEQUENCE_DURATION);
        m_IsAnimating = false;
        m_Animation = null;
    }
}
