/*
 * The user's daily goals and achievements (BlitzHelper.currentUser.activeQuests). It also adds up
 * the damage dealt to enemies in the current battle, by attacking class, for damage goals.
 */
using System.Collections.Generic;
using System.Linq;

public class QuestManager : SingletonWithoutMonoBehaviour<QuestManager>
{
    private readonly Dictionary<int, int> m_DamageByClassID = new Dictionary<int, int>();

    /// <summary>
    /// Called after login; starts from no battle damage. Each goal and achievement the user has
    /// shows as new until its tab is seen.
    /// </summary>
    public void Init()
    {
        m_DamageByClassID.Clear();
        foreach (ActiveQuest quest in GetVisibleQuests())
        {
            InGameNotificationManager.Notify(quest.questID, InGameNotificationManager.NotificationType.New, InGameNotificationManager.NotificationCategory.DailyGoal);
        }
        foreach (ActiveQuest quest in GetVisibleAchievements())
        {
            InGameNotificationManager.Notify(quest.questID, InGameNotificationManager.NotificationType.New, InGameNotificationManager.NotificationCategory.Achievement);
        }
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
        UnityEngine.Debug.Log("QuestManager.OnGuildJoinedOrCreated() guild goals come with the next login");
    }

    /// <summary>
    /// The daily goals to show: the user's quests that expire and have not yet expired.
    /// </summary>
    public IEnumerable<ActiveQuest> GetVisibleQuests()
    {
        long now = DBTimeHelper.GetCurrentDBTimestamp();
        return UserQuests().Where(q => q.expireTs > 0 && q.expireTs > now);
    }

    /// <summary>
    /// The achievements to show: the user's quests that never expire.
    /// </summary>
    public IEnumerable<ActiveQuest> GetVisibleAchievements()
    {
        return UserQuests().Where(q => q.expireTs <= 0);
    }

    private static IEnumerable<ActiveQuest> UserQuests()
    {
        return BlitzHelper.currentUser != null && BlitzHelper.currentUser.activeQuests != null ? BlitzHelper.currentUser.activeQuests : new ActiveQuest[0];
    }

    public const string QUEST_REWARD_RESOURCES_PATH = "UI/Listitems/ListItem_DailyQuestReward";

    /// <summary>
    /// Lists the quests under the parent, replacing what it listed before: one row per quest
    /// ("Quest" + its ID) with its progress in percent and a reward entry per item its reward gives.
    /// </summary>
    public static void ListQuests(UnityEngine.Transform parent, ActiveQuest[] quests)
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(parent.GetChild(i).gameObject);
        }
        listItem_DailyQuestReward prefab = UnityEngine.Resources.Load<listItem_DailyQuestReward>(QUEST_REWARD_RESOURCES_PATH);
        foreach (ActiveQuest quest in quests)
        {
            UnityEngine.GameObject row = new UnityEngine.GameObject("Quest" + quest.questID, typeof(UnityEngine.RectTransform));
            row.transform.SetParent(parent, false);
            UnityEngine.GameObject progress = new UnityEngine.GameObject("m_ProgressText", typeof(UnityEngine.RectTransform), typeof(UnityEngine.UI.Text));
            progress.transform.SetParent(row.transform, false);
            progress.GetComponent<UnityEngine.UI.Text>().text = UnityEngine.Mathf.RoundToInt(quest.progress * 100) + "%";
            foreach (DB.CraftingDB.QuantityChanceItem item in DB.CraftingDB.FlattenItemQC(quest.rewardCraftingID))
            {
                listItem_DailyQuestReward reward = UnityEngine.Object.Instantiate(prefab, row.transform, false);
                reward.Setup(item);
            }
        }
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
        foreach (ActiveQuest quest in category == InGameNotificationManager.NotificationCategory.Achievement ? GetVisibleAchievements() : GetVisibleQuests())
        {
            InGameNotificationManager.Unnotify(quest.questID, InGameNotificationManager.NotificationType.New, category);
        }
    }
}
