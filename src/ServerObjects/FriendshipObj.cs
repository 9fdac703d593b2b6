namespace ServerObjects
{
    /// <summary>
    /// A friendship gain between two heroes, sent with a battle's result.
    /// </summary>
    public class FriendshipObj
    {
    }
}
