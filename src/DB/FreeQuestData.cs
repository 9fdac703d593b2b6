namespace DB
{
    /// <summary>
    /// Kinds of side quest, as a side quest's type number.
    /// </summary>
    public class FreeQuestData
    {
        public enum QuestTypes
        {
            GATHER = 1,
        }
    }
}
