/*
 * Names of the village crafting requests (the message type of ServerManager.SendMSG_villageCraft).
 */
public static class Crafting
{
    public static class CraftMessageType
    {
        public const string userLevelUp = "userLevelUp";
    }
}
