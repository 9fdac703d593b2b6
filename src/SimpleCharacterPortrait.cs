using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A hero or item portrait: the image, the rarity frame, and a plus icon for empty slots.
/// </summary>
public class SimpleCharacterPortrait : MonoBehaviour
{
    public SpriteSwapper m_CharacterImage;
    public SpriteSwapper m_RarityImage;
    public Image m_iconPlus;

    /// <summary>
    /// Shows the hero's image, or the named sprite when one is given.
    /// </summary>
    public void InitializeStaticCharacter(Character character, string spriteOverride = null)
    {
        m_CharacterImage.SetSprite(string.IsNullOrEmpty(spriteOverride) ? character.image : spriteOverride);
        m_RarityImage.SetSprite(character.rarityIcon);
        m_RarityImage.gameObject.SetActive(true);
        m_iconPlus.gameObject.SetActive(false);
    }

    public void InitializeItemPortrait(int itemID)
    {
        m_CharacterImage.SetSprite(DB.ItemDB.LoadSpriteImageName(itemID));
        m_RarityImage.gameObject.SetActive(false);
        m_iconPlus.gameObject.SetActive(false);
    }

    public RectTransform GetRectTransform()
    {
        return transform as RectTransform;
    }
}
