/*
 * Picks a random loading tip, weighted by each tip's frequency. Tips that need a key the current
 * user lacks are left out. Each tip's text is localized once, after the data is filled.
 */
using System;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class GSLoadingTip : GSStaticData<GSLoadingTip>
{
    public string text;
    public string localizedText;
    public float frequency;
    public int requireKey = -1;


    public static string PickLoadingTip()
    {
        if (data == null)
        {
            return null;
        }

        var tips = data.Values.ToList();

        //Filter out tips that the player shouldn't be shown
        if (BlitzHelper.currentUser != null)
        {
            // A negative requireKey means no key is needed. With no user signed in, no tips are
            // filtered out.
            tips = tips.Where(x => x.requireKey < 0 || BlitzHelper.currentUser.keys.ContainsKey(x.requireKey)).ToList();
        }

        if (tips.Count == 0)
        {
            return null;
        }

        float totalFrequency = tips.Sum(x => x.frequency);
        float rand = UnityEngine.Random.Range(0f, totalFrequency);

        // Each tip takes a slice of the total as wide as its frequency. With frequencies 1 and 3,
        // a draw of 2.5 leaves 1.5 after the first tip and -1.5 after the second, so the second
        // tip is chosen.
        foreach (var tip in tips)
        {
            rand -= tip.frequency;
            if (rand <= 0f)
            {
                return tip.localizedText;
            }
        }
        // Reached only when float rounding leaves rand slightly above zero after the last tip.
        return tips.Last().localizedText;
    }

    public override void PostRuntimeFill()
    {
        localizedText = LocUtil.Localize(text);
    }
}
