using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// Account levels, read from the AccountLevelObj table: the total experience each level needs,
    /// its key and its reward crafting ID.
    /// </summary>
    public static class AccountLevelDB
    {
        private static Dictionary<int, AccountLevelObj> s_ByLevel;
        private static List<AccountLevelObj> s_Sorted;

        private static void EnsureLoaded()
        {
            if (s_ByLevel != null)
            {
                return;
            }
            s_ByLevel = new Dictionary<int, AccountLevelObj>();
            s_Sorted = new List<AccountLevelObj>();
            foreach (AccountLevelObj levelObj in GSStaticData<AccountLevelObj>.data.Values)
            {
                s_ByLevel[levelObj.level] = levelObj;
                s_Sorted.Add(levelObj);
            }
            s_Sorted.Sort((a, b) => a.level.CompareTo(b.level));
        }

        /// <summary>
        /// Null for a level that has no row.
        /// </summary>
        public static AccountLevelObj GetAccountLevelData(int level)
        {
            EnsureLoaded();
            AccountLevelObj levelObj;
            return s_ByLevel.TryGetValue(level, out levelObj) ? levelObj : null;
        }

        /// <summary>
        /// The highest level whose total experience is reached, at least 1.
        /// </summary>
        public static int GetAccountLevel(long exp)
        {
            EnsureLoaded();
            int level = 1;
            foreach (AccountLevelObj levelObj in s_Sorted)
            {
                if (exp >= levelObj.exp)
                {
                    level = System.Math.Max(level, levelObj.level);
                }
            }
            return level;
        }

        /// <summary>
        /// Total experience needed to reach the level; 0 for an unknown level.
        /// </summary>
        public static int ExpToLevel(int level)
        {
            AccountLevelObj levelObj = GetAccountLevelData(level);
            return levelObj != null ? levelObj.exp : 0;
        }

        /// <summary>
        /// Fraction 0..1 of the way from the current user's level to the next one; 1 at the top
        /// level.
        /// </summary>
        public static float GetExpPctToNextLevel()
        {
            long exp = BlitzHelper.currentUser.exp;
            int level = GetAccountLevel(exp);
            AccountLevelObj next = GetAccountLevelData(level + 1);
            if (next == null)
            {
                return 1f;
            }
            int start = ExpToLevel(level);
            int span = next.exp - start;
            return span > 0 ? System.Math.Min(1f, System.Math.Max(0f, (float)(exp - start) / span)) : 1f;
        }

        /// <summary>
        /// "gained/needed" within the current level, e.g. "150/400"; "MAX" at the top level.
        /// </summary>
        public static string GetExpTextToNextLevel()
        {
            long exp = BlitzHelper.currentUser.exp;
            int level = GetAccountLevel(exp);
            AccountLevelObj next = GetAccountLevelData(level + 1);
            if (next == null)
            {
                return "MAX";
            }
            int start = ExpToLevel(level);
            return (exp - start) + "/" + (next.exp - start);
        }

        public static void Reset()
        {
            s_ByLevel = null;
            s_Sorted = null;
        }
    }
}
