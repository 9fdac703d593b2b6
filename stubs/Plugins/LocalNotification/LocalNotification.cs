// Stand-in for the Android local-notification plug-in: channels kept here, nothing shown or sent.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    private static readonly List<string> s_Channels = new List<string>();

    public static void CreateChannel(string identifier, string name, string description, Color color, bool vibrate)
    {
        if (!s_Channels.Contains(identifier))
        {
            s_Channels.Add(identifier);
        }
    }

    /// <summary>
    /// Cancels every notification the plug-in has scheduled; the stand-in schedules none.
    /// </summary>
    public static void CancelAllNotificationsAndroid()
    {
    }
}
