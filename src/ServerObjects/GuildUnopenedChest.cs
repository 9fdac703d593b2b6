namespace ServerObjects
{
    /// <summary>
    /// A titan chest earned by the guild that the player has not opened yet. titanExp is the titan
    /// experience at which it was earned.
    /// </summary>
    public class GuildUnopenedChest
    {
        public int titanID;
        public int titanExp;
    }
}
