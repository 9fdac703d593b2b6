using System.Collections;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Plays a UI animation: switches its steps on one after another, m_StepDelay seconds apart.
/// Spine graphics among them can be given a skin before playing.
/// </summary>
public class UIAnimationSequence : MonoBehaviour
{
    [SerializeField] private GameObject[] m_Steps;
    [SerializeField] private float m_StepDelay = 0.1f;
    [SerializeField] private SkeletonGraphic[] m_SpineGraphics;

    /// <summary>
    /// Sets the skin of the Spine graphic at index; an index out of range is ignored.
    /// </summary>
    public void SetSpineSkin(int index, string skinName)
    {
        if (m_SpineGraphics != null && index >= 0 && index < m_SpineGraphics.Length && m_SpineGraphics[index] != null)
        {
            m_SpineGraphics[index].initialSkinName = skinName;
        }
    }

    /// <summary>
    /// Restarts the sequence from its first step.
    /// </summary>
    public void Play()
    {
        gameObject.SetActive(true);
        StopAllCoroutines();
        if (m_Steps != null)
        {
            for (int i = 0; i < m_Steps.Length; i++)
            {
                m_Steps[i].SetActive(false);
            }
        }
        StartCoroutine(PlaySteps());
    }

    private IEnumerator PlaySteps()
    {
        if (m_Steps == null)
        {
            yield break;
        }
        for (int i = 0; i < m_Steps.Length; i++)
        {
            m_Steps[i].SetActive(true);
            yield return new WaitForSeconds(m_StepDelay);
        }
    }
}
