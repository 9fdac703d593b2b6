/*
 * One quest in the side-quest list, with the button that picks it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SubMenu_QuestListSlot : MonoBehaviour
{
    public GameObject buttonGO;
    public Button button;
    [SerializeField] private Text m_NameText;
    [SerializeField] private Text m_HeroCountText;

    private DB.SideQuestDB.SideQuest m_SideQuest;

    public DB.SideQuestDB.SideQuest GetCurrentSideQuest()
    {
        return m_SideQuest;
    }

    /// <summary>
    /// Shows the quest; its button passes it to picked.
    /// </summary>
    public void Setup(DB.SideQuestDB.SideQuest sideQuest, Action<DB.SideQuestDB.SideQuest> picked)
    {
        m_SideQuest = sideQuest;
        m_NameText.text = sideQuest.localizedName;
        m_HeroCountText.text = sideQuest.heroCount.ToString();
        button.onClick.AddListener(() => picked(m_SideQuest));
    }
}
