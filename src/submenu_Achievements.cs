/*
 * The achievements tab of menu_DailyGoalsAndAchievements: the achievements it lists (a row each, with its progress and reward) and whether it shows.
 */
using UnityEngine;

public class submenu_Achievements : MonoBehaviour
{
    private ActiveQuest[] m_Quests = new ActiveQuest[0];

    public void Setup(ActiveQuest[] quests)
    {
        m_Quests = quests;
        QuestManager.ListQuests(transform, m_Quests);
    }

    public void Activate()
    {
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
