/*
 * Records how far the player got through the intro tutorial: each step shown and the end of the
 * tutorial. The end is what the server keeps: every intro checkpoint key and the first end key
 * (IntroTutorialManager.KEY_TUTORIAL_END_1), so a later start goes straight to the village.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TutorialProgressManager
{
    private static int s_StepsCompleted;

    public static void tutorialStepCompleted(string stepID, string stepType)
    {
        s_StepsCompleted++;
        Debug.Log(Core.Str.Build("TutorialProgressManager: step ", s_StepsCompleted.ToString(), " done: ", stepID, " (", stepType, ")"));
    }

    /// <summary>
    /// Marks the intro tutorial completed: the keys the user lacks are added locally and sent to
    /// the server in one message.
    /// </summary>
    public static void tutorialCompleted()
    {
        Debug.Log(Core.Str.Build("TutorialProgressManager: tutorial completed after ", s_StepsCompleted.ToString(), " steps"));
        List<int> keys = new List<int>(IntroTutorialManager.checkpointKeys.Values);
        keys.Add(IntroTutorialManager.KEY_TUTORIAL_END_1);
        keys.RemoveAll(key => BlitzHelper.currentUser.keys.ContainsKey(key));
        if (keys.Count == 0)
        {
            return;
        }
        foreach (int key in keys)
        {
            BlitzHelper.currentUser.keys.Add(key, 1);
        }
        ServerManager.Instance.SendMSG_addKeys(keys.ToArray(), false);
    }
}
