/*
 * Records how far the player got through the intro tutorial: each step shown and the end of the
 * tutorial.
 */
using UnityEngine;

public static class TutorialProgressManager
{
    private static int s_StepsCompleted;

    public static void tutorialStepCompleted(string stepID, string stepType)
    {
        s_StepsCompleted++;
        Debug.Log(Core.Str.Build("TutorialProgressManager: step ", s_StepsCompleted.ToString(), " done: ", stepID, " (", stepType, ")"));
    }

    public static void tutorialCompleted()
    {
        Debug.Log(Core.Str.Build("TutorialProgressManager: tutorial completed after ", s_StepsCompleted.ToString(), " steps"));
    }
}
