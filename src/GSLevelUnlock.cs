/*
 * Answers per-feature questions about level unlocks from the static table: the unlock level, the
 * level-up image and the level-up text. Each answer comes from its own static cache keyed by
 * feature name, built on first use from every row. If two rows share a feature, the later row in
 * table order overwrites the earlier one. Clearing the static cache empties all three caches so
 * they are rebuilt from fresh data. GetUnlocksForLevel uses no cache and scans the table on each
 * call.
 */
using System.Collections.Generic;

[System.Serializable]
public class GSLevelUnlock : GSStaticData<GSLevelUnlock>
{
    public int level;
    public string feature;
    public string levelUpSequenceImg;
    public string levelUpSequenceText;
    public int isVisible;
 
    static Dictionary<string, int> s_ByFeature = new Dictionary<string, int>();

    public static int ByFeature(string featureRequested)
    {
        // The cache is built only when it is empty, so an empty table makes every call scan it
        // again.
        if (s_ByFeature.Count <= 0)
        {
            s_ByFeature = new Dictionary<string, int>(GSStaticData<GSLevelUnlock>.data.Count);
            foreach (GSLevelUnlock unlock in GSStaticData<GSLevelUnlock>.data.Values)
            {
                s_ByFeature[unlock.feature] = unlock.level;
            }
        }

        if (s_ByFeature.ContainsKey(featureRequested))
        {
            return s_ByFeature[featureRequested];
        }
        // A feature with no row gives level 0, which callers cannot tell apart from a row that
        // unlocks at level 0.
        return 0;
    }

    protected override void OnClearStaticCache()
    {
        base.OnClearStaticCache();
        s_ByFeature.Clear();
        s_ImgByFeature.Clear();
        s_LocStringByFeature.Clear();
    }

    static Dictionary<string, string> s_ImgByFeature = new Dictionary<string, string>();

    public static string SpriteNameForFeature(string featureRequested)
    {
        if (s_ImgByFeature.Count <= 0)
        {
            s_ImgByFeature = new Dictionary<string, string>(GSStaticData<GSLevelUnlock>.data.Count);
            foreach (GSLevelUnlock unlock in GSStaticData<GSLevelUnlock>.data.Values)
            {
                s_ImgByFeature[unlock.feature] = unlock.levelUpSequenceImg;
            }
        }

        if (s_ImgByFeature.ContainsKey(featureRequested))
        {
            return s_ImgByFeature[featureRequested];
        }
        // An unknown feature gives an empty sprite name instead of null.
        return string.Empty;
    }

    static Dictionary<string, string> s_LocStringByFeature = new Dictionary<string, string>();

    public static string LocStringForFeature(string featureRequested)
    {
        if (s_LocStringByFeature.Count <= 0)
        {
            s_LocStringByFeature = new Dictionary<string, string>(GSStaticData<GSLevelUnlock>.data.Count);
            foreach (GSLevelUnlock unlock in GSStaticData<GSLevelUnlock>.data.Values)
            {
                s_LocStringByFeature[unlock.feature] = unlock.levelUpSequenceText;
            }
        }

        if (s_LocStringByFeature.ContainsKey(featureRequested))
        {
            return s_LocStringByFeature[featureRequested];
        }
        // An unknown feature gives an empty key instead of null.
        return string.Empty;
    }

    public static List<string> GetUnlocksForLevel(int level)
    {
        List<string> features = new List<string>();

        foreach (GSLevelUnlock unlock in GSStaticData<GSLevelUnlock>.data.Values)
        {
            // Only rows with isVisible exactly 1 are listed. Other values hide the feature here,
            // but its level and art can still be looked up.
            if (unlock.level == level && unlock.isVisible == 1)
            {
                features.Add(unlock.feature);
            }

        }
        return features;
    }

}
