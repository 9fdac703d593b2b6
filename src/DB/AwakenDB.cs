using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// Hero awakening levels: the unit key that marks each level and the crafting recipe that
    /// reaches it, read from the AwakenLevel table.
    /// </summary>
    public static class AwakenDB
    {
        [System.Serializable]
        public class AwakenLevel : GSStaticData<AwakenLevel>
        {
            public int level;
            public int keyID;
            /// <summary>0 for the recipe every class uses unless it has its own row.</summary>
            public int classID;
            public int craftingID;
        }

        private static Dictionary<int, int> s_Keys;

        /// <summary>
        /// Awakening level to the unit key that marks it.
        /// </summary>
        public static Dictionary<int, int> s_AwakenKeys
        {
            get
            {
                if (s_Keys == null)
                {
                    s_Keys = new Dictionary<int, int>();
                    foreach (AwakenLevel row in GSStaticData<AwakenLevel>.data.Values)
                    {
                        if (row.keyID > 0)
                        {
                            s_Keys[row.level] = row.keyID;
                        }
                    }
                }
                return s_Keys;
            }
        }

        /// <summary>
        /// The highest awakening level whose key the unit holds; 0 when it holds none.
        /// </summary>
        public static int GetAwakendLevel(Dictionary<int, int> unitKeys)
        {
            int level = 0;
            if (unitKeys == null)
            {
                return level;
            }
            foreach (KeyValuePair<int, int> levelKey in s_AwakenKeys)
            {
                if (levelKey.Key > level && unitKeys.ContainsKey(levelKey.Value))
                {
                    level = levelKey.Key;
                }
            }
            return level;
        }

        /// <summary>
        /// The recipe for the class's awakening level: the class's own row, else the shared row
        /// (classID 0), else 0.
        /// </summary>
        public static int GetAwakeningCraftingID(int classID, int level)
        {
            int craftingID = 0;
            foreach (AwakenLevel row in GSStaticData<AwakenLevel>.data.Values)
            {
                if (row.level != level)
                {
                    continue;
                }
                if (row.classID == classID)
                {
                    return row.craftingID;
                }
                if (row.classID == 0)
                {
                    craftingID = row.craftingID;
                }
            }
            return craftingID;
        }

        public static void Reset()
        {
            s_Keys = null;
        }
    }
}
