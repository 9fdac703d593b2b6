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

    private int m_SpeedUpCost;

    public void SetCostText()
    {
        int cost = tutorialFixedcost >= 0 ? tutorialFixedcost : m_SpeedUpCost;
        m_CostText.text = cost.ToString();
    }
}
