using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Schedules the device's local notifications from the GSNotifications rows. Nothing is shown before
/// the player has granted permission.
/// </summary>
public class DeviceNotificationManager : Singleton<DeviceNotificationManager>
{
    /// <summary>
    /// One scheduled notification.
    /// </summary>
    public class ScheduledNotification
    {
        public GSNotificationType type;
        public int delaySeconds;
        public bool cancelOnLogin;
        public int subtypeIndex;
        public int repeatLimit;
    }

    private static readonly List<ScheduledNotification> s_Scheduled = new List<ScheduledNotification>();
    private static bool s_PermissionRequested;

    public void RequestPermission()
    {
        s_PermissionRequested = true;
    }

    /// <summary>
    /// Schedules a notification of the type after delaySeconds. A delay of 0 takes the row's own delay.
    /// A notification of the same type and subtype scheduled earlier is replaced.
    /// </summary>
    public static void ScheduleNotification(GSNotificationType type, int delaySeconds, bool cancelOnLogin, int subtypeIndex, int repeatLimit)
    {
        if (type == GSNotificationType.None)
        {
            return;
        }
        if (delaySeconds == 0)
        {
            GSNotifications row = GSNotifications.ByTypeAndSubtypeIndex(type, subtypeIndex);
            if (row != null)
            {
                delaySeconds = row.delaySeconds;
            }
        }
        s_Scheduled.RemoveAll(x => x.type == type && x.subtypeIndex == subtypeIndex);
        ScheduledNotification notification = new ScheduledNotification();
        notification.type = type;
        notification.delaySeconds = delaySeconds;
        notification.cancelOnLogin = cancelOnLogin;
        notification.subtypeIndex = subtypeIndex;
        notification.repeatLimit = repeatLimit;
        s_Scheduled.Add(notification);
    }
}
