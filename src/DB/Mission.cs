namespace DB
{
    /// <summary>
    /// A map mission's difficulty; a battle row's difficulty holds these values.
    /// </summary>
    public class Mission
    {
        public enum eDifficulty
        {
            NORMAL = 0,
            HARD = 1,
        }
    }
}
