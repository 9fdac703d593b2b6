using System.Collections.Generic;

namespace ServerObjects
{
    /// <summary>
    /// A guild as the server sends it: settings, current titan and its progress, unlocked titans.
    /// </summary>
    public class GuildInfo
    {
        public int guildID;
        public int numMembers;
        /// <summary>
        /// 0: anyone may join; 1: joining needs a request.
        /// </summary>
        public int guildType;
        public string name;
        public int guildTitanID;
        public int currentTitanDBID;
        public int currentTitanLvl;
        public int currentTitanExp;
        public int currentTitanExpAtLastChest;
        public string description;
        public int minPlayerLevel;
        /// <summary>
        /// Index into VillageManager.languages.
        /// </summary>
        public int language;
        /// <summary>
        /// Flag number, turned into a sprite name by VillageManager.GetGuildFlag.
        /// </summary>
        public int flag;
        public int flagColour;
        /// <summary>
        /// Unlocked titans, keyed by titan id.
        /// </summary>
        public Dictionary<int, TitanListData> titanList;
        public int level;
        public List<GuildMemberEntry> guildMembers;
        public DonationBonus donationBonus;
    }
}
