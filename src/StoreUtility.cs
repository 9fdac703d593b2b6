/*
 * Groups a digit string into threes from the right with spaces, so "1234567" becomes "1 234 567",
 * and offers a static call that quits the application.
 */
using UnityEngine;

public class StoreUtility
{
    public StoreUtility()
    {
    }

    public static string FormatStoreCostString(string s)
    {
        int count = 0;
        for (int i = s.Length - 1; i > 0; i--)
        {
            count++;
            if (count % 3 == 0)
            {
                s = s.Insert(i, " ");
            }
        }
        return s;
    }
}

public static class KillApplication           
{
    public static void Kill()
    {
        Application.Quit();
    }
}
