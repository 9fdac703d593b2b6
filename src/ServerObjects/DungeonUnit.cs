using System;

namespace ServerObjects
{
    /// <summary>
    /// A unit of the player's draft dungeon run, from the server.
    /// </summary>
    [Serializable]
    public class DungeonUnit
    {
        public int unitID;
        public string characterID;
        public float hpPct = 1f;
    }
}
