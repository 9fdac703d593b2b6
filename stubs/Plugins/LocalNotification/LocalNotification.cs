// Stand-in for the Android local-notification plug-in: channels and scheduled notifications are kept
// here so that they can be read back; nothing is shown or sent.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    /// <summary>
    /// One notification as it was scheduled.
    /// </summary>
    public class Scheduled
    {
        public int id;
        public long delayMs;
        public string title;
        public string message;
        public string channel;
    }

    private static readonly List<string> s_Channels = new List<string>();
    private static readonly List<Scheduled> s_Scheduled = new List<Scheduled>();

    /// <summary>
    /// What is scheduled now, in the order it was scheduled.
    /// </summary>
    public static IList<Scheduled> ScheduledNotifications
    {
        get { return s_Scheduled.AsReadOnly(); }
    }

    public static void CreateChannel(string identifier, string name, string description, Color color, bool vibrate)
    {
        if (!s_Channels.Contains(identifier))
        {
            s_Channels.Add(identifier);
        }
    }

    /// <summary>
    /// Schedules a notification delayMs from now; one with the same id replaces the earlier one.
    /// </summary>
    public static void SendNotification(int id, long delayMs, string title, string message, Color bgColor, string channel = "Dark Moon")
    {
        s_Scheduled.RemoveAll(x => x.id == id);
        s_Scheduled.Add(new Scheduled { id = id, delayMs = delayMs, title = title, message = message, channel = channel });
        Debug.Log("LocalNotification scheduled " + id + " in " + delayMs / 1000 + " s: " + title + " - " + message);
    }

    /// <summary>
    /// Cancels every notification the plug-in has scheduled.
    /// </summary>
    public static void CancelAllNotificationsAndroid()
    {
        s_Scheduled.Clear();
    }
}
