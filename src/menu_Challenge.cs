/*
 * Declares world and personal progress bars, texts and percentages, but Setup only hides the small
 * loading indicator and fills none of them.
 */
using UnityEngine;
using UnityEngine.UI;

public class menu_Challenge : GameMenu
{
    public RectTransform worldProgressBar;
    public Text worldProgress;
    public Text worldPercent;
    public RectTransform personalProgressBar;
    public Text personalProgress;
    public Text personalPercent;

   public menu_Challenge()
    {}

    public void Setup()
    {
       LoadingManager.Instance.HideSmallLoad();
    }
}
