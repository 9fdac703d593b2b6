using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A banner with the hero's rarity name in the rarity's colour.
/// </summary>
public class RarityBanner : MonoBehaviour
{
    public Text m_RarityText;
    public Image m_Banner;

    public void Initialize(Character character)
    {
        m_RarityText.text = character.localizedDisplayRarity;
        m_Banner.color = character.rarityColor;
    }
}
