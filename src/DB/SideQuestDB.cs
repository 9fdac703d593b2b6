using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// Side quests (the SideQuest table), by integer ID.
    /// </summary>
    public static class SideQuestDB
    {
        [System.Serializable]
        public class SideQuestRequirements
        {
            /// <summary>"classID" or "affinity".</summary>
            public string type;
            public string value;

            public string valueAsString { get { return value; } }

            public int valueAsInt
            {
                get
                {
                    int result;
                    return int.TryParse(value, out result) ? result : 0;
                }
            }
        }

        [System.Serializable]
        public class SideQuest : GSStaticData<SideQuest>
        {
            public string name;
            public string description;
            public int heroCount;
            public int type;
            /// <summary>Team power the quest is balanced for.</summary>
            public float power;
            public List<SideQuestRequirements> reqs;
            /// <summary>Seconds the heroes are away.</summary>
            public int duration;
            /// <summary>The item (GSItem) in the reward chest.</summary>
            public int rewardItemID;

            public string localizedName { get { return LocUtil.Localize(name); } }
            public string localizedDescription { get { return LocUtil.Localize(description); } }
        }

        /// <summary>
        /// Null for an unknown quest.
        /// </summary>
        public static SideQuest GetSideQuestById(int sideQuestID)
        {
            return GSStaticData<SideQuest>.IDExists(sideQuestID.ToString()) ? GSStaticData<SideQuest>.ByID(sideQuestID.ToString()) : null;
        }

        /// <summary>
        /// Holds no cache of its own.
        /// </summary>
        public static void Reset()
        {
        }
    }
}
