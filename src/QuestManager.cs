/*
 * The user's daily goals and achievements (BlitzHelper.currentUser.activeQuests). It also adds up
 * the damage dealt to enemies in the current battle, by attacking class, for damage goals.
 */
using System.Collections.Generic;

public class QuestManager
{
    private static QuestManager s_Instance;

    public static QuestManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new QuestManager();
            }
            return s_Instance;
        }
    }

    private readonly Dictionary<int, int> m_DamageByClassID = new Dictionary<int, int>();

    /// <summary>
    /// Called after login; starts from no battle damage.
    /// </summary>
    public void Init()
    {
        m_DamageByClassID.Clear();
    }

    public void ClearDamageData()
    {
        m_DamageByClassID.Clear();
    }

    public void OnDamageApplied(BattleCharacter caster, BattleCharacter target, int amount)
    {
        if (caster == null || caster.character == null)
        {
            return;
        }
        int classID = caster.character.classID;
        int total;
        m_DamageByClassID.TryGetValue(classID, out total);
        m_DamageByClassID[classID] = total + amount;
    }

    /// <summary>
    /// Guild goals start once the user is in a guild; they come from the server.
    /// </summary>
    public void OnGuildJoinedOrCreated()
    {
        throw new System.NotImplementedException("QuestManager.OnGuildJoinedOrCreated");
    }

    /// <summary>
    /// The daily goals to show, from the quest table.
    /// </summary>
    public IEnumerable<ActiveQuest> GetVisibleQuests()
    {
        throw new System.NotImplementedException("QuestManager.GetVisibleQuests");
    }

    /// <summary>
    /// The achievements to show, from the quest table.
    /// </summary>
    public IEnumerable<ActiveQuest> GetVisibleAchievements()
    {
        throw new System.NotImplementedException("QuestManager.GetVisibleAchievements");
    }

    public void MarkQuestsSeen()
    {
        MarkQuestsSeen(InGameNotificationManager.NotificationCategory.DailyGoal);
        MarkQuestsSeen(InGameNotificationManager.NotificationCategory.Achievement);
    }

    /// <summary>
    /// Removes the new-quest notification of that category.
    /// </summary>
    public void MarkQuestsSeen(InGameNotificationManager.NotificationCategory category)
    {
        throw new System.NotImplementedException("QuestManager.MarkQuestsSeen");
    }
}
