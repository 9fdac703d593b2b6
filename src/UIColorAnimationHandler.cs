using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Flashes a UI element's colour, e.g. the coin counter when coins land, then fades it back.
/// </summary>
public class UIColorAnimationHandler : MonoBehaviour
{
    [SerializeField]
    private Graphic m_Target;

    [SerializeField]
    private Color m_FlashColor = Color.white;

    [SerializeField]
    private float m_Duration = 0.3f;

    private Color m_BaseColor;

    private Coroutine m_Animation;

    /// <summary>
    /// Plays the flash. With restart set a running flash starts over; otherwise it is left to
    /// finish.
    /// </summary>
    public void PlayAnimation(bool restart)
    {
        if (m_Target == null)
        {
            return;
        }

        if (m_Animation != null)
        {
            if (!restart)
            {
                return;
            }
            StopCoroutine(m_Animation);
            m_Target.color = m_BaseColor;
        }

        m_Animation = StartCoroutine(Flash());
    }

    private IEnumerator Flash()
    {
        m_BaseColor = m_Target.color;
        float elapsed = 0f;
        while (elapsed < m_Duration)
        {
            elapsed += Time.deltaTime;
            m_Target.color = Color.Lerp(m_FlashColor, m_BaseColor, Mathf.Clamp01(elapsed / m_Duration));
            yield return null;
        }
        m_Target.color = m_BaseColor;
        m_Animation = null;
    }
}
