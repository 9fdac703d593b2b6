/*
 * The local user's account experience. AddExp adds to it and reports the progress to the next
 * level (0..1) through OnEXPUpdated.
 */
using System;

public static class LevelManager
{
    public static event Action<float> OnEXPUpdated;

    public static void AddExp(int exp)
    {
        BlitzHelper.currentUser.exp += exp;
        if (OnEXPUpdated != null)
        {
            OnEXPUpdated(DB.AccountLevelDB.GetExpPctToNextLevel());
        }
    }
}
