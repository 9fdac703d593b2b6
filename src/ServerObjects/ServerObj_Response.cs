using System.Collections.Generic;

namespace ServerObjects
{
    /// <summary>
    /// The reply to a server message. Each message fills the fields it concerns; the rest keep their
    /// defaults (stamina values stay below 0 when the reply does not set them).
    /// </summary>
    public class ServerObj_Response
    {
        /// <summary>
        /// The user a Facebook link collides with.
        /// </summary>
        public class ExistingUser
        {
            public int id;
            public string username;
            public int level;
        }

        /// <summary>
        /// The titan a guild donation fed.
        /// </summary>
        public class DonationTitan
        {
            public int level;
            public int exp;
        }

        /// <summary>
        /// The result of a guild donation: points given and any chest it completed.
        /// </summary>
        public class DonationData
        {
            public int points;
            public bool chestAdded;
            public int chestTitanID;
            public int chestTitanExp;
            public DonationTitan titan;
        }

        /// <summary>
        /// A brawl season and the player's standing in it.
        /// </summary>
        public class Season
        {
            public int ID;
            public LeaderboardRanking RankInfo;
        }

        /// <summary>
        /// The brawl that just ended: its tier and final standings.
        /// </summary>
        public class EndedBrawl
        {
            public int tier;
            public List<BrawlUser> users;
        }

        // General
        public bool success;
        public string error;
        public int errorCode;

        // Account
        public AccountConflictObj accountConflicts;
        public bool conflict;
        public int conflictType;
        public ExistingUser existingUser;

        // Reset timers
        public ResetTimerManager.ResetTime[] resetTimers;

        // Purchases
        public int shouldConsumeIAP;
        public int shouldDOIAPAnalytics;

        // Rewards
        public itemsAddedObj[] itemsAdded;
        /// <summary>The player's progress in a tiered gacha after a pick.</summary>
        public TieredGachaProgress tieredGacha;
        public currAddedObj[] curAdded;
        public List<Unit> unitsAdded;
        public List<Pet> petAdded;
        public float stamina = -1f;
        public float quickLootStamina = -1f;
        /// <summary>The user's whole balance after a purchase; null when the reply does not carry it.</summary>
        public Dictionary<int, long> currency;
        /// <summary>The user's whole experience after the reply (below 0 when the reply does not carry it).</summary>
        public long exp = -1;
        public int[] keysAdded;
        /// <summary>The heroes the reply changed, by unit id, as the server now holds them.</summary>
        public Dictionary<int, Unit> units;
        /// <summary>The new counts of the items the reply took or gave; null when the reply does not carry them.</summary>
        public Dictionary<int, int> items;

        // Daily reward
        public int remainingSecsUntilNextDay;
        public string dailyRewardJson;
        public int totalDays;
        public int totalLimitSecs;

        // Battles and PvP
        public int unitID;
        public int pvpID;
        public int refreshCount;
        public pvpOppData[] oppData;
        public Dictionary<int, int> stealTokenCounts;
        public bool stealTokenResult;

        // Leaderboards and brawl
        public LeaderboardRanking userRanking;
        public LeaderboardRanking guildRanking;
        public LeaderboardRanking rank_info;
        public List<LeaderboardUser> users;
        public List<LeaderboardGuild> guilds;
        public Season season;
        public EndedBrawl endedBrawl;
        public List<LeaderboardUserDataFull> leaderboardUsers;

        // Guild
        public GuildInfo guildInfo;
        public GuildMemberEntry[] guildMembers;
        public List<GuildGift> gGifts;
        public GuildActivityLog[] guildActivityLog;
        public JoinRequest[] joinRequests;
        public string[] msgs;
        public GuildUnopenedChest[] unopenedChests;
        public int joinedGuildID;
        public DonationData donationData;

        // PvP brawl
        public BrawlManager.Brawl brawl;

        // Side quests
        public List<UserSideQuest> userSideQuests;
    }
}
