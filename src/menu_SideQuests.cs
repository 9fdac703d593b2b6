/*
 * The side-quest board: a row of quest frames (one running side quest each), the list of quests
 * to pick from, and the team selection. currentState says which of the three screens shows.
 */
using System.Collections.Generic;
using System.Linq;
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
    public GameObject questListGO;
    public SubMenu_QuestListSlot questListSlotPrefab;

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
    /// Loads the user's side quests from the server, then shows the board.
    /// </summary>
    public void Setup()
    {
        ShowBoard();
        Singleton<SideQuestManager>.Instance.RefreshUserSideQuests(delegate(bool received)
        {
            ShowBoard();
        });
    }

    /// <summary>
    /// The frames show the quests not yet collected, in the order the server sent them.
    /// </summary>
    public void ShowBoard()
    {
        List<ServerObjects.UserSideQuest> quests = Singleton<SideQuestManager>.Instance.GetCachedUserSideQuests();
        List<ServerObjects.UserSideQuest> shown = quests == null ? new List<ServerObjects.UserSideQuest>() : quests.Where(x => x != null && x.collected == 0).ToList();
        for (int i = 0; i < questFrames.Count; i++)
        {
            questFrames[i].Setup(i < shown.Count ? shown[i] : null);
            questFrames[i].pickQuestButton.onClick.RemoveAllListeners();
            questFrames[i].pickQuestButton.onClick.AddListener(ShowQuestList);
        }
        questListGO.SetActive(false);
        teamSelectGO.SetActive(false);
        currentState = ScreenState.main;
    }

    /// <summary>
    /// Lists every side quest; picking one opens the team selection.
    /// </summary>
    public void ShowQuestList()
    {
        if (questListItems.Count == 0)
        {
            foreach (DB.SideQuestDB.SideQuest sideQuest in GSStaticData<DB.SideQuestDB.SideQuest>.data.Values)
            {
                SubMenu_QuestListSlot slot = Instantiate(questListSlotPrefab, questListGO.transform, false);
                slot.name = "Quest" + sideQuest.id;
                slot.Setup(sideQuest, OnQuestPicked);
                questListItems.Add(slot);
            }
        }
        questListGO.SetActive(true);
        currentState = ScreenState.questList;
    }

    private void OnQuestPicked(DB.SideQuestDB.SideQuest sideQuest)
    {
        if (GetOpenQuestSlot() < 0)
        {
            return;
        }
        ServerObjects.UserSideQuest quest = new ServerObjects.UserSideQuest();
        quest.sideQuestID = int.Parse(sideQuest.id);
        questListGO.SetActive(false);
        teamSelectGO.SetActive(true);
        currentState = ScreenState.teamSelect;
        submenu_sideQuestTeamSelect teamSelect = teamSelectGO.GetComponent<submenu_sideQuestTeamSelect>();
        teamSelect.fightButtonCb = StartQuest;
        teamSelect.Initialize(quest);
    }

    /// <summary>
    /// Sends the team select's heroes on the quest; the board shows it once the server accepts.
    /// </summary>
    private void StartQuest(ServerObjects.UserSideQuest quest)
    {
        submenu_sideQuestTeamSelect teamSelect = teamSelectGO.GetComponent<submenu_sideQuestTeamSelect>();
        List<int> unitIDs = teamSelect.GetHeroIDsForQuest();
        if (unitIDs == null)
        {
            return;
        }
        Singleton<LoadingManager>.Instance.EnableInputBlocker();
        Singleton<SideQuestManager>.Instance.StartSideQuest(quest.sideQuestID, unitIDs, delegate(bool started)
        {
            Singleton<LoadingManager>.Instance.DisableInputBlocker();
            if (started)
            {
                teamSelect.ClearUnitIDs();
                ShowBoard();
            }
        });
    }

    /// <summary>
    /// Whether the user's heroes meet the quest's special hero requirements: each requirement
    /// needs its own hero that is not away on another running quest.
    /// </summary>
    public static bool HasRequiredCharactersForTeamSelect(ServerObjects.UserSideQuest quest)
    {
        DB.SideQuestDB.SideQuest sideQuest = quest != null ? DB.SideQuestDB.GetSideQuestById(quest.sideQuestID) : null;
        if (sideQuest == null || sideQuest.reqs == null)
        {
            return true;
        }
        List<ServerObjects.UserSideQuest> running = Singleton<SideQuestManager>.Instance.GetCachedUserSideQuests();
        List<int> away = running == null ? new List<int>() : running.Where(x => x != null && x.units != null && x.complete == 0 && x.endTS - DBTimeHelper.GetCurrentDBTimestamp() > 0).SelectMany(x => x.units).ToList();
        List<Character> heroes = BlitzHelper.currentUser.units.Values.Where(x => !away.Contains(x.unitID)).ToList();
        foreach (DB.SideQuestDB.SideQuestRequirements req in sideQuest.reqs)
        {
            Character hero = heroes.FirstOrDefault(x => req.type == "classID" ? x.classID == req.valueAsInt : x.affinity == req.valueAsString);
            if (hero == null)
            {
                return false;
            }
            heroes.Remove(hero);
        }
        return true;
    }

    /// <summary>
    /// Shows the quest's reward chest.
    /// </summary>
    public static void RewardChestClicked(DB.SideQuestDB.SideQuest sideQuest)
    {
        GSItem reward = GSStaticData<GSItem>.IDExists(sideQuest.rewardItemID.ToString()) ? GSStaticData<GSItem>.ByID(sideQuest.rewardItemID.ToString()) : null;
        PopupManager.Instance().NewOkayPopup(sideQuest.localizedName, reward != null ? reward.localizedDisplayName : string.Empty);
    }
}
