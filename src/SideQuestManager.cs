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
}
