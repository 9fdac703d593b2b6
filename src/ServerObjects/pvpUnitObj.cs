using System.Collections.Generic;

namespace ServerObjects
{
    /// <summary>
    /// One hero of an arena opponent's team as the server sends it.
    /// </summary>
    public class pvpUnitObj
    {
        public int unitID;
        public int classID;
        public int exp;
        public int rank;
        public Dictionary<int, int> unitKeys;
    }
}
