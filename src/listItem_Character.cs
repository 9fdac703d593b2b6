using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A hero tile of the collection grid and of the new-heroes strip, with the hero's name.
/// </summary>
public class listItem_Character : MonoBehaviour
{
    public SimpleCharacterPortrait m_Portrait;
    public Text m_NameText;
    public GameObject m_NewBanner;
    public GameObject m_LimitedTimeBanner;

    private GSCharacter m_Character;
    private Action<GSCharacter> m_OnTap;

    /// <summary>
    /// A tile for a hero the user doesn't own yet, with its New or Limited Time banner.
    /// </summary>
    public static listItem_Character InstantiateAsNewHero(GSCharacter character, Action<GSCharacter> onTap, HeroState state)
    {
        listItem_Character item = Instantiate(Resources.Load<listItem_Character>("UI/ListItems/listItem_Character"));
        item.m_Character = character;
        item.m_OnTap = onTap;
        item.m_Portrait.InitializeStaticCharacter(Character.FromCharacter(character, 0, 1));
        item.m_NameText.text = character.localizedDisplayName + " " + character.localizedName;
        item.m_NewBanner.SetActive(state == HeroState.New);
        item.m_LimitedTimeBanner.SetActive(state == HeroState.LimitedTime);
        return item;
    }

    public void ButtonTapped()
    {
        if (m_OnTap != null)
        {
            m_OnTap(m_Character);
        }
    }
}
