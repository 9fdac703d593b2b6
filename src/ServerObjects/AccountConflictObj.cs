namespace ServerObjects
{
    /// <summary>
    /// The account already linked to the player's platform identity, with the password to sign in to it.
    /// </summary>
    public class AccountConflictObj
    {
        public int userID;
        public string username;
        public int level;
        public string platform;
        public string platformID;
        public string password;
    }
}
