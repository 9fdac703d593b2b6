using UnityEngine;

/// <summary>
/// The strong/weak arrows against the active character: up for a damage modifier above 1, down
/// below 1.
/// </summary>
public class DMStrongWeakIndicators : MonoBehaviour
{
    public GameObject m_Strong;
    public GameObject m_Weak;

    public void ShowBonusDamageEffect(float modifier)
    {
        m_Strong.SetActive(modifier > 1f);
        m_Weak.SetActive(modifier < 1f);
    }

    public void ClearBonusDamageEffects()
    {
        m_Strong.SetActive(false);
        m_Weak.SetActive(false);
    }
}
