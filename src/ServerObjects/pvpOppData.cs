using System.Collections.Generic;

namespace ServerObjects
{
    /// <summary>
    /// An arena opponent as the server sends it; the username is escaped (see
    /// GameUtil.DecodeNonAsciiString).
    /// </summary>
    public class pvpOppData
    {
        public int userID;
        public string username;
        public int level;
        public int avatarClassID;
        public int numTrophies;
        public int guildID;
        public string guildName;
        public int guildFlag;
        public Dictionary<int, pvpUnitObj> units;
        public List<Pet> pets;
    }
}
