using System;
using System.Collections.Generic;
using ServerObjects;

/// <summary>
/// Keeps the user's side quests as the server last sent them.
/// </summary>
public class SideQuestManager : Singleton<SideQuestManager>
{
    public List<UserSideQuest> userSideQuests;

    /// <summary>
    /// The cached quests; null until the server has sent them.
    /// </summary>
    public List<UserSideQuest> GetCachedUserSideQuests()
    {
        return userSideQuests;
    }

    /// <summary>
    /// Asks the server for the user's side quests; onDone gets whether it answered.
    /// </summary>
    public void RefreshUserSideQuests(Action<bool> onDone)
    {
        ServerManager.Instance.SendMSG_sideQuestGetQuests(delegate(ServerObj_Response resp)
        {
            onDone(OnQuestsReceived(resp));
        });
    }

    /// <summary>
    /// Sends the heroes on the quest; onDone gets whether the server accepted them.
    /// </summary>
    public void StartSideQuest(int sideQuestID, List<int> unitIDs, Action<bool> onDone)
    {
        ServerManager.Instance.SendMSG_sideQuestStart(sideQuestID, unitIDs, delegate(ServerObj_Response resp)
        {
            onDone(OnQuestsReceived(resp));
        });
    }

    public override void Reset()
    {
        userSideQuests = null;
    }

    private bool OnQuestsReceived(ServerObj_Response resp)
    {
        if (resp == null || !resp.success || resp.userSideQuests == null)
        {
            return false;
        }
        userSideQuests = resp.userSideQuests;
        return true;
    }
}
