/*
 * The hero menu's skill list. In the skill tutorial one given skill is made levelable and its list
 * item is returned for highlighting.
 */
using System.Collections.Generic;
using UnityEngine;

public class subMenu_HeroSkills : SubMenu
{
    [SerializeField] private List<RectTransform> m_SkillListItems = new List<RectTransform>();

    private string m_TutorialSkillID;

    public void TutorialUnlockSpecificSkill(string skillID)
    {
        m_TutorialSkillID = skillID;
    }

    /// <summary>
    /// The list item of the skill the tutorial unlocked, or the first item when none is named.
    /// </summary>
    public Component GetLevelableSkillListItem()
    {
        foreach (RectTransform item in m_SkillListItems)
        {
            if (item.name == m_TutorialSkillID)
            {
                return item;
            }
        }
        return m_SkillListItems.Count > 0 ? m_SkillListItems[0] : null;
    }
}
