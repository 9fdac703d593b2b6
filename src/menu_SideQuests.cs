/*
 * The side-quest board: a row of quest frames (one running side quest each), the list of quests
 * to pick from, and the team selection. currentState says which of the three screens shows.
 */
using System.Collections.Generic;
using UnityEngine;

public class menu_SideQuests : GameMenu
{
    public enum ScreenState
    {
        main,
        questList,
        teamSelect
    }

    public List<SubMenu_QuestFrame> questFrames = new List<SubMenu_QuestFrame>();
    public List<SubMenu_QuestListSlot> questListItems = new List<SubMenu_QuestListSlot>();
    public GameObject teamSelectGO;
    public ScreenState currentState = ScreenState.main;

    /// <summary>
    /// The index of the first frame without a side quest, or -1 when every frame is in use.
    /// </summary>
    public int GetOpenQuestSlot()
    {
        for (int i = 0; i < questFrames.Count; i++)
        {
            if (questFrames[i].currentUserSideQuest == null)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Whether the user's heroes meet the quest's special hero requirements.
    /// </summary>
    public static bool HasRequiredCharactersForTeamSelect(ServerObjects.UserSideQuest quest)
    {
        throw new System.NotImplementedException("menu_SideQuests.HasRequiredCharactersForTeamSelect");
    }

    /// <summary>
    /// Shows the quest's reward chest.
    /// </summary>
    public static void RewardChestClicked(DB.SideQuestDB.SideQuest sideQuest)
    {
        throw new System.NotImplementedException("menu_SideQuests.RewardChestClicked");
    }
}
