/*
 * A plain record of one guild titan: public fields, no logic.
 */
namespace ServerObjects
{
    /// <summary>
    /// One titan a guild has unlocked, with its level and experience.
    /// </summary>
    public class TitanListData
    {
        public int guildID;
        public int titanDBID;
        public int titanID;
        public int exp;
        public int level;
        public int expAtLastChest;

        /// <summary>
        /// Leaves every field zero, for callers that fill the fields one by one.
        /// </summary>
        public TitanListData()
        {
        }

        /// <summary>
        /// Copies each argument unchanged into the field of the same name, with no checks.
        /// </summary>
        public TitanListData(int guildID, int titanDBID, int titanID, int exp, int level, int expAtLastChest)
        {
            this.guildID = guildID;
            this.titanDBID = titanDBID;
            this.titanID = titanID;
            this.exp = exp;
            this.level = level;
            this.expAtLastChest = expAtLastChest;
        }
    }
}
