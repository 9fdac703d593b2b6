using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One team slot of the battle tester: a dropdown of heroes (entry 0 is None). Choosing a hero
/// makes a new character of it and reports it with this slot. The choice is saved in
/// PlayerPrefs under BattleTesterHero plus the slot index.
/// </summary>
public class listItem_BattleTesterHeroSelect : MonoBehaviour
{
    /// <summary>
    /// A dropdown line and its hero; the hero is null for None.
    /// </summary>
    public class Entry
    {
        public Dropdown.OptionData option;
        public GSCharacter character;

        public Entry(Dropdown.OptionData option, GSCharacter character)
        {
            this.option = option;
            this.character = character;
        }
    }

    public Dropdown dropdown;
    /// <summary>The chosen hero as a level-1 character; null for None.</summary>
    public Character character;

    private int m_Index;
    private List<Entry> m_Entries;
    private Action<Character, listItem_BattleTesterHeroSelect> m_OnSelected;

    public void Setup(int index, List<Entry> entries, Action<Character, listItem_BattleTesterHeroSelect> onSelected)
    {
        m_Index = index;
        m_Entries = entries;
        m_OnSelected = onSelected;
        dropdown.onValueChanged.RemoveAllListeners();
        dropdown.ClearOptions();
        dropdown.AddOptions(entries.ConvertAll(x => x.option));
        int saved = PlayerPrefs.GetInt("BattleTesterHero" + m_Index, 0);
        dropdown.value = saved < entries.Count ? saved : 0;
        Choose(dropdown.value, false);
        dropdown.onValueChanged.AddListener(value => Choose(value, true));
    }

    private void Choose(int value, bool report)
    {
        PlayerPrefs.SetInt("BattleTesterHero" + m_Index, value);
        GSCharacter template = m_Entries[value].character;
        character = template != null ? Character.FromCharacter(template, 0, 1) : null;
        if (report && m_OnSelected != null)
        {
            m_OnSelected(character, this);
        }
    }
}
