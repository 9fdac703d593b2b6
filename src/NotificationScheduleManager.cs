using DB;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds local notifications from the current user state. Each Schedule method checks its own
/// preconditions and schedules nothing when they fail.
/// </summary>
public static class NotificationScheduleManager
{
    #region Leave App Preferences

    // This is for the Notify when the player has summon keys and closes the app.
    const string leaveAppWithKeysRepeatLimitPrefKey = "leaveAppWithKeysRepeatLimit";
    const int leaveAppWithKeysRepeatLimit = 1;

    const string leaveAppWithUnclaimedGoalsRepeatLimitPrefKey = "leaveAppWithUnclaimedGoalsRepeatLimit";
    const int leaveAppWithUnclaimedGoalsRepeatLimit = 1;

    #endregion

    /// <summary>
    /// Schedules all notifications that can be sent at the current state of the Server.
    /// If new notification types are added they should also be scheduled here.
    /// </summary>
    public static void ScheduleAllNotifications()
    {
        // Time-based notifications
        ScheduleLootTokenNotification();
        ScheduleDaysInactiveNotifications();

        // Occurrence-based notifications
        ScheduleLeaveAppWithSummonKeys();
        ScheduleLeaveAppWithUnclaimedGoals();
        ScheduleDailyGoalExpireWarning();
        ScheduleMysteryLetter();
        ScheduleQuestComplete();
        ScheduleBrawlEnding();
    }

    /// <summary>
    /// This clears only the Android Notifications.  This will be called on every app open.
    /// </summary>
    public static void ClearAllNotifications()
    {
        LocalNotification.CancelAllNotificationsAndroid();
    }

    #region Time-Based Notifications

    /// <summary>
    /// Schedules a notification for the next time the player will have a Loot Token.
    /// </summary>
    static void ScheduleLootTokenNotification()
    {
        // Schedules only while stamina is not yet full. The delay is truncated to whole seconds.
        if (QuickLootStaminaManager.Instance != null && QuickLootStaminaManager.Instance.GetSecondsUntilFullQuickLootStam() > 0f)
        {
            DeviceNotificationManager.ScheduleNotification(GSNotificationType.StaminaFull,
                                                           (int)QuickLootStaminaManager.Instance.GetSecondsUntilFullQuickLootStam(),
                                                           true, 0, 0);
        }
    }

    /// <summary>
    /// Schedules a the next Days Inactive notification based on when the last batle was played
    /// </summary>
    static void ScheduleDaysInactiveNotifications()
    {
        // Get the last time they played a battle so we can see when they should be scheduled
        if (BlitzHelper.currentUser != null)
        {
            int lastBattlePlayed = 0;

            // Picks the first nonzero battle id in the table whose win key the player lacks. If
            // none qualifies, key 0 selects Inactive01.
            foreach (int battleID in INACTIVE_NOTIFICATIONS.Keys)
            {
                if(battleID != 0 && 
                    BattleDB.s_Battles.ContainsKey(battleID) && 
                    !BlitzHelper.currentUser.keys.ContainsKey(BattleDB.s_Battles[battleID].winKey))
                {
                    lastBattlePlayed = battleID;
                    break;
                }
            }

            List<string> notificationText = GSNotifications.GetAllOfType(INACTIVE_NOTIFICATIONS[lastBattlePlayed]);
            if(notificationText != null)
            {
                // One notification is scheduled per text variant, with i as the subtype index.
                for(int i = 0; i < notificationText.Count; i++)
                {
                    DeviceNotificationManager.ScheduleNotification(INACTIVE_NOTIFICATIONS[lastBattlePlayed], 0, true, i, 0);
                }
            }
        }

    }

    /// <summary>
    /// Key 0 is the fallback entry and is skipped in the battle search.
    /// </summary>
    static readonly Dictionary<int, GSNotificationType> INACTIVE_NOTIFICATIONS = new Dictionary<int, GSNotificationType>()
    {
        {  0, GSNotificationType.Inactive01 },
        {107, GSNotificationType.Inactive02 },
        {207, GSNotificationType.Inactive03 }
    };

    #endregion

    #region Occurrence-Based Scheduling

    /// <summary>
    /// Handles scheduling of notifications for when a player leaves the app with a 
    /// Summoning key that has not yet been used.
    /// </summary>
    static void ScheduleLeaveAppWithSummonKeys()
    {
        // Only show if the player has Keys in their inventory
        if (BlitzHelper.currentUser != null &&
            BlitzHelper.currentUser.GetItemCategoryCount(GSItem.Item_Type.SummonKeys) > 0)
        {

            // Only send the notification if the user does not have the prefkey.
            int curUnseenKeysScheduled = PlayerPrefs.GetInt(leaveAppWithKeysRepeatLimitPrefKey, 0);

            // Fires once per stretch of holding keys. The counter is raised on every call while
            // keys are held and reset only when none remain.
            if (curUnseenKeysScheduled < leaveAppWithKeysRepeatLimit &&
                BlitzHelper.currentUser != null &&
                BlitzHelper.currentUser.GetItemCategoryCount(GSItem.Item_Type.SummonKeys) > 0)
            {
                DeviceNotificationManager.ScheduleNotification(GSNotificationType.LeaveAppWithKeys,
                                                                GSNotifications.ByTypeAndSubtypeIndex(GSNotificationType.LeaveAppWithKeys, 0).delaySeconds,
                                                                true, 0, 99);
            }

            PlayerPrefs.SetInt(leaveAppWithKeysRepeatLimitPrefKey, ++curUnseenKeysScheduled);
        }
        else
        {
            PlayerPrefs.SetInt(leaveAppWithKeysRepeatLimitPrefKey, 0);
        }
    }

    static void ScheduleLeaveAppWithUnclaimedGoals()
    {
        if (BlitzHelper.currentUser != null)
        {
            bool hasUnclaimedGoals = false;
            for (int i = 0; i < BlitzHelper.currentUser.activeQuests.Length; i++)
            {
                if (BlitzHelper.currentUser.activeQuests[i].progress >= 1f)
                {
                    hasUnclaimedGoals = true;
                    break;
                }
            }

            // A goal counts as unclaimed at progress >= 1. The counter resets only after the limit
            // is reached and no goal is left unclaimed.
            int curRepeats = PlayerPrefs.GetInt(leaveAppWithUnclaimedGoalsRepeatLimitPrefKey, 0);
            if (curRepeats < leaveAppWithUnclaimedGoalsRepeatLimit)
            {
                if (hasUnclaimedGoals)
                {
                    DeviceNotificationManager.ScheduleNotification(GSNotificationType.LeaveAppWithUnclaimedGoals,
                                                                   GSNotifications.ByTypeAndSubtypeIndex(GSNotificationType.LeaveAppWithUnclaimedGoals, 0).delaySeconds,
                                                                   true, 0, 99);

                    PlayerPrefs.SetInt(leaveAppWithUnclaimedGoalsRepeatLimitPrefKey, ++curRepeats);
                }
            }
            else if (!hasUnclaimedGoals)
            {
                PlayerPrefs.SetInt(leaveAppWithUnclaimedGoalsRepeatLimitPrefKey, 0);
            }
        }
    }

    static void ScheduleDailyGoalExpireWarning()
    {
        bool hasDaily = false;
        int lowestExpire = int.MaxValue;
        if (DBTimeHelper.initialized)
        {
            // Check to see if any daily quests are over a week old.  If they are we send notifications about daly quest clear warnings
            if (BlitzHelper.currentUser.activeQuests != null && BlitzHelper.currentUser.activeQuests.Length > 0)
            {
                foreach (ActiveQuest aq in BlitzHelper.currentUser.activeQuests)
                {
                    float timeForQuest = DBTimeHelper.SecondsUntilTimestamp(aq.expireTs);
                    // 604800 is seven days in seconds. Only quests expiring within that window
                    // count, and the earliest one sets the delay.
                    if (timeForQuest > 0 && timeForQuest < 604800)
                    {
                        hasDaily = true;
                        if (timeForQuest < lowestExpire)
                        {
                            lowestExpire = (int)timeForQuest;
                        }
                    }
                }

                // Send notification!
                if (hasDaily)
                {
                    DeviceNotificationManager.ScheduleNotification(GSNotificationType.DailyGoalExpireWarning, lowestExpire, true, 0, 0);
                }
            }
        }
    }

    static void ScheduleMysteryLetter()
    {
        if (BlitzHelper.currentUser != null)
        {
            var mailList = MailManager.GetMail();

            if (mailList == null)
            {
                return;
            }

            // look to see of ML is there and unopened
            bool hasML = false;
            for (int i = 0; i < mailList.Count; i++)
            {
                if (mailList[i].mailID == Mail.MYSTERIOUS_LETTER_ID && mailList[i].readTS <= 0)
                {
                    hasML = true;
                }
            }

            if (hasML)
            {
                // If they have it check too see if MLT has been short than 24 hours to send them notification
                DateTime creationTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(BlitzHelper.currentUser.creationTimestamp);
                // Creation time is Unix seconds. If the account was created 36000 s ago, the
                // notification fires in 86400 - 36000 = 50400 s, and nothing is scheduled after a
                // full day.
                int timeSinceCreate = Mathf.FloorToInt((float)(DBTimeHelper.GetCurrentDBDateTime()- creationTime).TotalSeconds);

                if (timeSinceCreate < 86400)
                {
                    DeviceNotificationManager.ScheduleNotification(GSNotificationType.MysteriousLetter, 86400 - timeSinceCreate, true, 0, 0);
                }
            }
        }
    }

    static void ScheduleQuestComplete()
    {
        if (SideQuestManager.Instance != null)
        {
            if (SideQuestManager.Instance.userSideQuests != null)
            {
                // Only the side quest ending first is considered, and only if its end is still
                // ahead.
                var firstEndingQuest = SideQuestManager.Instance.userSideQuests.OrderBy(x => x.endTS).FirstOrDefault();

                if (firstEndingQuest != null)
                {
                    var secondsUntilEnd = firstEndingQuest.endTS - DBTimeHelper.GetCurrentDBTimestamp();

                    if (secondsUntilEnd > 0)
                    {
                        DeviceNotificationManager.ScheduleNotification(GSNotificationType.QuestComplete, (int)secondsUntilEnd, true, 0, 0);
                    }
                }
            }
        }
    }

    static void ScheduleBrawlEnding()
    {
        // The level must be strictly above the pvp unlock level.
        if(BlitzHelper.currentUser != null && 
            BlitzHelper.currentUser.GetLevel() > GSLevelUnlock.ByFeature("pvp") &&
            BrawlManager.Instance != null && 
            BrawlManager.Instance.GetBrawlCache() != null)
        {
            int placementGames = 0;

            for(int i = 0; i < PvpDB.s_PlacementMatchkeys.Length; i++)
            {
                if (BlitzHelper.currentUser.keys.ContainsKey(PvpDB.s_PlacementMatchkeys[i]))
                {
                    placementGames++;
                }
            }

            // Every placement match key must be held. An empty key list passes this check.
            if(placementGames >= PvpDB.s_PlacementMatchkeys.Length)
            {
                DeviceNotificationManager.ScheduleNotification(GSNotificationType.BrawlEnding, (int)BrawlManager.Instance.GetBrawlCache().secondsUntilEnd, true, 0, 0);
            }
        }
    }
    #endregion

}
