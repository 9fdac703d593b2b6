/*
 * One frame of the side-quest board: empty (pick a quest), running (speed up), or done (open the
 * chest). tutorialFixedcost, when 0 or more, replaces the speed-up cost shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubMenu_QuestFrame : MonoBehaviour
{
    public ServerObjects.UserSideQuest currentUserSideQuest;
    public Button pickQuestButton;
    public Button speedUpButton;
    public Button openChestButton;
    public int tutorialFixedcost = -1;
    [SerializeField] private Text m_CostText;
    [SerializeField] private Text m_QuestNameText;

    private int m_SpeedUpCost;

    public void SetCostText()
    {
        int cost = tutorialFixedcost >= 0 ? tutorialFixedcost : m_SpeedUpCost;
        m_CostText.text = cost.ToString();
    }

    /// <summary>
    /// Shows the side quest in this frame, or the pick button when quest is null.
    /// </summary>
    public void Setup(ServerObjects.UserSideQuest quest)
    {
        currentUserSideQuest = quest;
        DB.SideQuestDB.SideQuest sideQuest = quest != null ? DB.SideQuestDB.GetSideQuestById(quest.sideQuestID) : null;
        m_QuestNameText.text = sideQuest != null ? sideQuest.localizedName : string.Empty;
        pickQuestButton.gameObject.SetActive(quest == null);
        speedUpButton.gameObject.SetActive(quest != null && quest.complete == 0);
        openChestButton.gameObject.SetActive(quest != null && quest.complete != 0);
    }
}
