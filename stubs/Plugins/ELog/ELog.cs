// Stand-in for the ELog logging plug-in: keeps its timers and user id here and sends nothing.
using System.Collections.Generic;
using UnityEngine;

public class ELog : MonoBehaviour
{
    private static readonly Dictionary<string, float> s_TimerStarts = new Dictionary<string, float>();
    private static string s_Url;
    private static int s_UserID;

    public static void initAndSetAutoInit(string url, bool autoInit, bool autoSend)
    {
        s_Url = url;
    }

    public static void setUserID(int userID)
    {
        s_UserID = userID;
    }

    public static void startTimer(string name)
    {
        s_TimerStarts[name] = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Ends the named timer and returns its seconds; -1 when it was not started.
    /// </summary>
    public static float endTimer(string name)
    {
        float start;
        if (!s_TimerStarts.TryGetValue(name, out start))
        {
            return -1f;
        }
        s_TimerStarts.Remove(name);
        return Time.realtimeSinceStartup - start;
    }
}
