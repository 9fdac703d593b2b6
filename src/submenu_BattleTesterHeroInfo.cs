using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle tester's panel for the hero last chosen in a slot: name and stats.
/// </summary>
public class submenu_BattleTesterHeroInfo : MonoBehaviour
{
    public Text m_NameText;
    public Text m_StatsText;

    private listItem_BattleTesterHeroSelect m_Slot;

    /// <summary>
    /// Shows the hero, or hides the panel for None.
    /// </summary>
    public void Setup(Character character, listItem_BattleTesterHeroSelect slot)
    {
        m_Slot = slot;
        gameObject.SetActive(character != null);
        if (character == null)
        {
            return;
        }
        m_NameText.text = character.localizedDisplayName + " " + character.localizedName + " (" + character.id + ")";
        m_StatsText.text = "HP " + Mathf.RoundToInt(character.maxHP)
            + "\nATK " + Mathf.RoundToInt(character.attackPower)
            + "\nDEF " + Mathf.RoundToInt(character.Defense * 100) + "%"
            + "\nSKL " + Mathf.RoundToInt(character.skillPower)
            + "\nSPD " + Mathf.RoundToInt(character.Speed)
            + "\nPOW " + Mathf.RoundToInt(character.displayPower);
    }
}
