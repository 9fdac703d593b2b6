/*
 * Loads notification definitions and groups their IDs by notification type, using names matched to
 * enum member names. On first use, Init builds a dictionary from each type to its IDs, sorted by
 * each entry's index field. The subtype lookup expects those indexes to run from 0 with no gaps,
 * so that a list position equals the index. Localized header and body text is filled in once,
 * after the data is loaded.
 */
using Core;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GSNotifications : GSStaticData<GSNotifications>
{
    #region static interface

    private static string[] notificationTypeNames;
    private static Dictionary<GSNotificationType, List<string>> staticNotificationIDsByType = null;

    public static GSNotifications ByTypeAndSubtypeIndex (GSNotificationType notificationType, int notificationSubtypeIndex)
    {
        if (staticNotificationIDsByType == null)
        {
            Init ();
        }

        if (!staticNotificationIDsByType.ContainsKey (notificationType))
        {
            Debug.LogError("GSNotifications.ScheduleNotification: Notification of type " + notificationType.ToString() + " is not recognized.");
            return null;
        }

        // A subtype index outside the list falls back to the first entry instead of failing.
        if (notificationSubtypeIndex < 0 || notificationSubtypeIndex >= staticNotificationIDsByType[notificationType].Count)
        {
            notificationSubtypeIndex = 0;
        }

        string id = staticNotificationIDsByType[notificationType][notificationSubtypeIndex];
        GSNotifications entry = GSStaticData<GSNotifications>.ByID(id);

        // Logs an error when the list position differs from the entry's own index, for example
        // when indexes skip a number. The entry is still returned.
        if (notificationSubtypeIndex != entry.index)
        {
            Debug.LogError("GSNotifications.ByTypeAndIndex: Notification with id " + entry.id + " and index " + entry.index + " is out of place at index " + notificationSubtypeIndex + ".");
        }

        return entry;
    }

    public static List<string> GetAllOfType(GSNotificationType notificationType)
    {

        if (staticNotificationIDsByType == null)
        {
            Init();
        }

        if (!staticNotificationIDsByType.ContainsKey(notificationType))
        {
            Debug.LogError("GSNotifications.ScheduleNotification: Notification of type " + notificationType.ToString() + " is not recognized.");
            return null;
        }

        // Returns the cached list itself, so changes made by a caller alter later lookups.
        List<string> ls = staticNotificationIDsByType[notificationType];

		if (ls == null)
		{
			Debug.LogError("GSNotifications.GetAllOfType: No Type of " + notificationType + " in data.");
		}
        return ls;
    }
	
    /// <summary>
    /// Relies on notificationTypeNames, which Init fills, so it must run after Init. It casts the
    /// position of the matched name to the enum, which works only when enum values count up from 0
    /// in declared order. An unmatched string gives None.
    /// </summary>
    public static GSNotificationType GetTypeByString(string type)
    {
        GSNotificationType notType = GSNotificationType.None;
        for (int i = 0; i < notificationTypeNames.Length; ++i)
        {
            if (Str.Equals(type, notificationTypeNames[i]))
            {
                notType = (GSNotificationType)i;
                break;
            }
        }
        return notType;
    }

    #endregion

    #region data

    public int index;
    public string type = Str.EMPTY; 
    public string displayText = Str.EMPTY;
    public string localizedDisplayText = Str.EMPTY;
    public string localizedHeaderText = Str.EMPTY;
    public string image = Str.EMPTY;
    public string displayHeader = Str.EMPTY;
    public int delaySeconds;
    public bool cancelOnLogin;
    public int priority;
    public NotificationFormat format;
    public int badges;

    #endregion

    private static void Init ()
    {
        staticNotificationIDsByType = new Dictionary<GSNotificationType, List<string>>();
        if (notificationTypeNames == null)
        {
            notificationTypeNames = System.Enum.GetNames(typeof(GSNotificationType));
        }

        //pre sort the data by index so as we add them in, they are already sorted.
        foreach (GSNotifications entry in data.Values)
        {
            GSNotificationType notType = GetTypeByString(entry.type);
            // Types starting with an underscore are grouped under None without an error log. Other
            // unknown types are logged and also grouped under None.
            if (notType == GSNotificationType.None && !Str.StartsWith(entry.type, "_"))
            {
                Debug.LogError("GSNotifications.PostRuntimeFill: Notification with id " + entry.id + " has the unrecognized type " + entry.type + ".");
            }

            if (!staticNotificationIDsByType.ContainsKey(notType))
            {
                staticNotificationIDsByType.Add(notType, new List<string>());
            }

            // A repeated ID is skipped, so each ID appears once per type.
            if (!staticNotificationIDsByType[notType].Contains(entry.id))
            {
                int insertIndex = -1;
                // Insertion sort by index: the entry goes before the first entry with a larger
                // index. For a list with indexes 0 and 2, an entry with index 1 is inserted at
                // position 1. Equal indexes keep table order.
                for (int i = 0; i < staticNotificationIDsByType[notType].Count; i++)
                {
                    GSNotifications otherEntry = GSStaticData<GSNotifications>.ByID(staticNotificationIDsByType[notType][i]);
                    if (entry.index < otherEntry.index)
                    {
                        insertIndex = i;
                        break;
                    }
                }

                if (insertIndex >= 0)
                {
                    staticNotificationIDsByType[notType].Insert(insertIndex, entry.id);
                }
                else
                {
                    staticNotificationIDsByType[notType].Add(entry.id);
                }
            }
        }
    }

    public override void PostRuntimeFill()
    {
        if (!Str.IsEmpty(displayText))
        {
            localizedDisplayText = LocUtil.Localize(displayText);
        }

        if (!Str.IsEmpty(displayHeader))
        {
            localizedHeaderText = LocUtil.Localize(displayHeader);
        }
    }
}
