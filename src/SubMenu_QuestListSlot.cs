/*
 * One quest in the side-quest list, with the button that picks it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubMenu_QuestListSlot : MonoBehaviour
{
    public GameObject buttonGO;
    public Button button;

    private DB.SideQuestDB.SideQuest m_SideQuest;

    public DB.SideQuestDB.SideQuest GetCurrentSideQuest()
    {
        return m_SideQuest;
    }
}
