using System;
using System.Linq;

///<summary>
/// GSLevelExperience database definition: the total experience a level needs, per rarity.
///</summary>
[Serializable]
public class GSLevelExperience : GSStaticData<GSLevelExperience>
{
    public int level;
    public int rarity;
    public int experience;

    /// <summary>
    /// Total experience needed to reach the level (0 for level 1 or an unknown level).
    /// </summary>
    public static int total(int level, int rarity)
    {
        GSLevelExperience row = data.Values.FirstOrDefault(x => x.level == level && x.rarity == rarity);
        return row != null ? row.experience : 0;
    }

    /// <summary>
    /// Experience from this level to the next.
    /// </summary>
    public static int toNext(int level, int rarity)
    {
        GSLevelExperience next = data.Values.FirstOrDefault(x => x.level == level + 1 && x.rarity == rarity);
        return next != null ? next.experience - total(level, rarity) : 0;
    }

    /// <summary>
    /// The highest level whose total the experience reaches; at least 1.
    /// </summary>
    public static int levelFromExperience(int rarity, int experience)
    {
        int level = 1;
        foreach (GSLevelExperience row in data.Values)
        {
            if (row.rarity == rarity && row.experience <= experience && row.level > level)
            {
                level = row.level;
            }
        }
        return level;
    }
}
