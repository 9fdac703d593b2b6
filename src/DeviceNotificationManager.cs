using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Schedules the device's local notifications from the GSNotifications rows, and schedules them all
/// when the player leaves the game (pause or quit). Each notification type and subtype has its own
/// notification id, so scheduling one again replaces it.
/// </summary>
public class DeviceNotificationManager : Singleton<DeviceNotificationManager>
{
    private const string CHANNEL = "Dark Moon";

    private static bool s_PermissionRequested;

    public void RequestPermission()
    {
        s_PermissionRequested = true;
    }

    private void OnApplicationPause(bool paused)
    {
        if (paused && BlitzHelper.currentUser != null)
        {
            NotificationScheduleManager.ScheduleAllNotifications();
        }
    }

    private void OnApplicationQuit()
    {
        OnApplicationPause(true);
    }

    /// <summary>
    /// Schedules the row of the type and subtype after delaySeconds; a delay of 0 takes the row's own
    /// delay. Nothing is scheduled before permission was asked, or for a type without a row.
    /// repeatLimit is kept by the callers (NotificationScheduleManager's prefs).
    /// </summary>
    public static void ScheduleNotification(GSNotificationType type, int delaySeconds, bool cancelOnLogin, int subtypeIndex, int repeatLimit)
    {
        if (type == GSNotificationType.None || !s_PermissionRequested)
        {
            return;
        }
        GSNotifications row = GSNotifications.ByTypeAndSubtypeIndex(type, subtypeIndex);
        if (row == null)
        {
            return;
        }
        if (delaySeconds == 0)
        {
            delaySeconds = row.delaySeconds;
        }
        LocalNotification.SendNotification((int)type * 100 + subtypeIndex, delaySeconds * 1000L, row.localizedHeaderText, row.localizedDisplayText, ColorConstants.androidNotificationColor, CHANNEL);
    }
}
