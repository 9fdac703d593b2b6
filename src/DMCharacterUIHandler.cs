using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The overhead panel (hp bar, status icons) of one battle unit; minimized to half size while an
/// action plays, hidden once its unit is cleared.
/// </summary>
public class DMCharacterUIHandler : MonoBehaviour
{
    [System.NonSerialized]
    public BattleCharacter battleCharacter;

    private Text m_HpText;

    public void SetBattleCharacter(BattleCharacter character)
    {
        battleCharacter = character;
        character.currentUIHandler = this;
        m_HpText = new GameObject("HP", typeof(RectTransform)).AddComponent<Text>();
        m_HpText.transform.SetParent(transform, false);
    }

    public void ClearBattleCharacter()
    {
        if (battleCharacter != null && battleCharacter.currentUIHandler == this)
        {
            battleCharacter.currentUIHandler = null;
        }
        battleCharacter = null;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shown at full size, or minimized, or hidden.
    /// </summary>
    public void Show(bool shown, bool minimized = false)
    {
        gameObject.SetActive(shown && battleCharacter != null);
        transform.localScale = Vector3.one * (minimized ? 0.5f : 1f);
    }

    private void Update()
    {
        if (battleCharacter != null)
        {
            m_HpText.text = Mathf.CeilToInt(battleCharacter.character.hp) + "/" + Mathf.RoundToInt(battleCharacter.character.maxHP);
        }
    }
}
