using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hero info menu opened by holding a hero in a picker: name, rarity, power and stats.
/// </summary>
public class Menu_HeroInfo : GameMenu
{
    public Text m_NameText;
    public Text m_PowerText;
    public SimpleCharacterPortrait m_Portrait;
    public RankStars m_Stars;
    public GameObject m_PetButton;

    private Character m_Character;

    /// <summary>
    /// Shows the hero; showPet false hides the pet controls, as for heroes that are not the
    /// user's to change.
    /// </summary>
    public void Setup(Character character, bool showPet = true)
    {
        m_Character = character;
        m_NameText.text = character.localizedDisplayName + " " + character.localizedName;
        m_PowerText.text = Mathf.RoundToInt(character.displayPower).ToString();
        m_Portrait.InitializeStaticCharacter(character);
        m_Stars.SetStars(character.rank);
        m_PetButton.SetActive(showPet);
    }

    /// <summary>
    /// Shows a hero from the static table, at its base level and rank, without pet controls.
    /// </summary>
    public void SetupFromStatic(GSCharacter staticCharacter, bool replaceMenu = false)
    {
        Setup(Character.FromCharacter(staticCharacter, 0, 1), false);
    }
}
