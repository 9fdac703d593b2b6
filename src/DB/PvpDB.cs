using System.Collections.Generic;
using ServerObjects;

namespace DB
{
    /// <summary>
    /// Arena placement matches (the PlacementMatch table, in order): the key each win grants and
    /// the fake team a new player meets instead of real opponents.
    /// </summary>
    public static class PvpDB
    {
        [System.Serializable]
        public class PlacementMatch : GSStaticData<PlacementMatch>
        {
            public int order;
            public int keyID;
            public int[] fakeClassIDs;
            public int fakeExp;
            public int fakeRank;
        }

        private static List<PlacementMatch> s_Matches;
        private static int[] s_Keys;

        private static List<PlacementMatch> matches
        {
            get
            {
                if (s_Matches == null)
                {
                    s_Matches = new List<PlacementMatch>(GSStaticData<PlacementMatch>.data.Values);
                    s_Matches.Sort((a, b) => a.order.CompareTo(b.order));
                }
                return s_Matches;
            }
        }

        /// <summary>
        /// The placement-match keys in match order.
        /// </summary>
        public static int[] s_PlacementMatchkeys
        {
            get
            {
                if (s_Keys == null)
                {
                    s_Keys = matches.ConvertAll(x => x.keyID).ToArray();
                }
                return s_Keys;
            }
        }

        /// <summary>
        /// Gives every opponent the fake team of placement match matchIndex, without pets; the
        /// opponents' names and guilds stay.
        /// </summary>
        public static void ReplaceEnemiesWithFakes(ref pvpOppData[] oppData, int matchIndex)
        {
            if (oppData == null || matchIndex < 0 || matchIndex >= matches.Count)
            {
                return;
            }
            PlacementMatch match = matches[matchIndex];
            foreach (pvpOppData opponent in oppData)
            {
                opponent.units = new Dictionary<int, pvpUnitObj>();
                opponent.pets = new List<Pet>();
                for (int i = 0; i < match.fakeClassIDs.Length; i++)
                {
                    pvpUnitObj unit = new pvpUnitObj();
                    unit.classID = match.fakeClassIDs[i];
                    unit.exp = match.fakeExp;
                    unit.rank = match.fakeRank;
                    unit.unitID = -(i + 1);
                    opponent.units[i] = unit;
                }
            }
        }

        public static void Reset()
        {
            s_Matches = null;
            s_Keys = null;
        }
    }
}
