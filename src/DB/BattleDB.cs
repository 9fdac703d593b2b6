using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The game's battles and battle zones, read from the BattleDBItem and BattleZone tables and
    /// indexed by integer ID.
    /// </summary>
    public static class BattleDB
    {
        /// <summary>
        /// One battle: where it is fought, what it costs, and the key its first win grants.
        /// </summary>
        [System.Serializable]
        public class BattleDBItem : GSStaticData<BattleDBItem>
        {
            public int mapID;
            public int zoneID;
            public int difficulty;
            public int winKey;
            public int stamina;
            public int userExp;
            public string displayName;

            public int ID { get { return int.Parse(id); } }

            public string localizedDisplayName { get { return LocUtil.Localize(displayName); } }
        }

        [System.Serializable]
        public class BattleZone : GSStaticData<BattleZone>
        {
            public string name;

            public int ID { get { return int.Parse(id); } }

            public string localizedName { get { return LocUtil.Localize(name); } }
        }

        public class BattleRewardObj
        {
            public int userExp;
        }

        private static Dictionary<int, BattleDBItem> s_BattlesByID;
        private static Dictionary<int, BattleZone> s_ZonesByID;

        public static Dictionary<int, BattleDBItem> s_Battles
        {
            get
            {
                if (s_BattlesByID == null)
                {
                    s_BattlesByID = IDIndex.Of<BattleDBItem>(battle => battle.ID);
                }
                return s_BattlesByID;
            }
        }

        public static Dictionary<int, BattleZone> s_BattleZones
        {
            get
            {
                if (s_ZonesByID == null)
                {
                    s_ZonesByID = IDIndex.Of<BattleZone>(zone => zone.ID);
                }
                return s_ZonesByID;
            }
        }

        /// <summary>
        /// The first hard battle of the first skein: the lowest battle ID with hard difficulty, or
        /// -1 when there is none.
        /// </summary>
        public static int HARD_BATTLE_ID_SKEIN_1
        {
            get
            {
                int first = -1;
                foreach (BattleDBItem battle in s_Battles.Values)
                {
                    if (battle.difficulty == (int)Mission.eDifficulty.HARD && (first < 0 || battle.ID < first))
                    {
                        first = battle.ID;
                    }
                }
                return first;
            }
        }

        public static void init()
        {
            Reset();
            s_BattlesByID = s_Battles;
            s_ZonesByID = s_BattleZones;
        }

        public static void Reset()
        {
            s_BattlesByID = null;
            s_ZonesByID = null;
        }

        public static Dictionary<int, BattleDBItem> GetAllBattles()
        {
            return s_Battles;
        }

        /// <summary>
        /// Null for an unknown battle.
        /// </summary>
        public static BattleDBItem GetBattleByID(int battleID)
        {
            BattleDBItem battle;
            return s_Battles.TryGetValue(battleID, out battle) ? battle : null;
        }

        /// <summary>
        /// The zone's battles in ID order; a negative difficulty takes every difficulty.
        /// </summary>
        public static List<BattleDBItem> GetBattlesInZone(int zoneID, int difficulty)
        {
            List<BattleDBItem> battles = new List<BattleDBItem>();
            foreach (BattleDBItem battle in s_Battles.Values)
            {
                if (battle.zoneID == zoneID && (difficulty < 0 || battle.difficulty == difficulty))
                {
                    battles.Add(battle);
                }
            }
            battles.Sort((a, b) => a.ID.CompareTo(b.ID));
            return battles;
        }

        /// <summary>
        /// A battle is beaten once the user holds its win key. Unknown battles are not beaten.
        /// </summary>
        public static bool BattleIsBeaten(int battleID)
        {
            BattleDBItem battle = GetBattleByID(battleID);
            return battle != null && BlitzHelper.currentUser.keys.ContainsKey(battle.winKey);
        }

        /// <summary>
        /// 0 for an unknown battle.
        /// </summary>
        public static int GetBattleStaminaCost(int battleID)
        {
            BattleDBItem battle = GetBattleByID(battleID);
            return battle != null ? battle.stamina : 0;
        }

        /// <summary>
        /// Null for an unknown battle.
        /// </summary>
        public static BattleRewardObj GetBattleRewards(int battleID)
        {
            BattleDBItem battle = GetBattleByID(battleID);
            if (battle == null)
            {
                return null;
            }
            BattleRewardObj rewards = new BattleRewardObj();
            rewards.userExp = battle.userExp;
            return rewards;
        }
    }
}
