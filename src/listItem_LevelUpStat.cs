using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One stat row of the level-up popup: the old value and the new one, then the old one counted up to the new.
/// </summary>
public class listItem_LevelUpStat : MonoBehaviour
{
    public Text m_Amount;
    public Text m_NewAmount;

    public void SetStatAmount(float oldAmount, float newAmount)
    {
        m_Amount.text = Mathf.RoundToInt(oldAmount).ToString();
        m_NewAmount.text = Mathf.RoundToInt(newAmount).ToString();
    }

    public void SetStatAmount(float amount)
    {
        m_Amount.text = Mathf.RoundToInt(amount).ToString();
    }
}
