namespace ServerObjects
{
    /// <summary>
    /// One of the user's side quests as the server sends it.
    /// </summary>
    public class UserSideQuest
    {
        public int sideQuestID;
        /// <summary>Unit IDs of the heroes sent on the quest.</summary>
        public int[] units;
        /// <summary>DB timestamp at which the quest ends.</summary>
        public long endTS;
        public int complete;
        public int collected;
        public int won;
    }
}
