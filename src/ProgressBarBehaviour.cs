using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A progress bar: sets its fill image to a fraction.
/// </summary>
public class ProgressBarBehaviour : MonoBehaviour
{
    public Image m_Fill;

    private float m_CurrentFill;

    public void SetCurrentFill(float fill)
    {
        m_CurrentFill = Mathf.Clamp01(fill);
        if (m_Fill != null)
        {
            m_Fill.fillAmount = m_CurrentFill;
        }
    }
}
