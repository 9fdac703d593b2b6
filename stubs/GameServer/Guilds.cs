// The game server stand-in's guild messages: one sample guild (members, titan, chat, activity log) kept in
// memory, which a player may join; its guild info, members, chat, log, rank changes, kicks and leaving are
// answered from that state.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal partial class Accounts
    {
        private const int NOT_IN_GUILD = 6;
        private const int RANK_LEADER = 1000;
        private const int RANK_MEMBER = 100;
        private static readonly int[] s_Ranks = { 100, 500, 510, 520, 530, 540, 550, 800, 900, 1000 };

        private class GuildState
        {
            public JObject Info;
            public List<JObject> Members = new List<JObject>();
            public List<JObject> Chat = new List<JObject>();
            public List<JObject> Log = new List<JObject>();
        }

        private GuildState m_Guild;
        private readonly Dictionary<int, int> m_GuildOf = new Dictionary<int, int>();

        private void AddGuildMessages()
        {
            m_Guild = SampleGuild();
            m_UserMessages["GuildGetLocalGuildInfo"] = (user, message) => InGuild(user) ? GuildReply(true) : NotInGuild();
            m_UserMessages["GuildGetOtherGuildInfo"] = (user, message) => (int?)message["guildID"] == (int)m_Guild.Info["guildID"] ? GuildReply((bool?)message["includeMembers"] ?? false) : Error("no guild");
            m_UserMessages["GuildGetChatMessages"] = (user, message) => !InGuild(user) ? NotInGuild() : ChatReply((int?)message["lastMsgNum"] ?? 0);
            m_UserMessages["GuildSendChatMessage"] = GuildSendChat;
            m_UserMessages["GuildGetActivityLog"] = (user, message) => !InGuild(user) ? NotInGuild() : LogReply();
            m_UserMessages["GuildJoinOpen"] = GuildJoinOpen;
            m_UserMessages["GuildLeave"] = GuildLeave;
            m_UserMessages["GuildAdjustRank"] = GuildAdjustRank;
            m_UserMessages["GuildKickMember"] = GuildKick;
            m_UserMessages["DonateTokens"] = DonateTokens;
        }

        private GuildState SampleGuild()
        {
            GuildState guild = new GuildState();
            guild.Info = new JObject
            {
                { "guildID", 1 }, { "guildType", 0 }, { "name", "Sample Guild" }, { "guildTitanID", 295 },
                { "currentTitanDBID", 1 }, { "currentTitanLvl", 1 }, { "currentTitanExp", 0 }, { "currentTitanExpAtLastChest", 0 },
                { "description", "A guild for everyone" }, { "minPlayerLevel", 1 }, { "language", 0 }, { "flag", 0 }, { "flagColour", 0 },
                { "titanList", new JObject { { "295", new JObject { { "guildID", 1 }, { "titanDBID", 1 }, { "titanID", 295 }, { "level", 1 }, { "exp", 0 } } } } },
            };
            // No leader yet: the first player to join leads it.
            guild.Members.Add(Member(2, "Brenna", 800));
            guild.Members.Add(Member(3, "Corwin", RANK_MEMBER));
            guild.Chat.Add(Chat(guild, 2, "Brenna", "Welcome to the guild!"));
            guild.Log.Add(Log(guild, 3, "Corwin", 1, "", ""));
            return guild;
        }

        private static JObject Member(int id, string name, int rank)
        {
            return new JObject { { "userID", id }, { "username", name }, { "level", 1 }, { "rank", rank }, { "timeSinceActive", 0 } };
        }

        private static JObject Chat(GuildState guild, int userID, string name, string text)
        {
            return new JObject { { "msgNum", guild.Chat.Count + 1 }, { "userID", userID }, { "username", name }, { "msg", text }, { "ts", Now() } };
        }

        private static JObject Log(GuildState guild, int userID, string name, int type, string val1, string val2)
        {
            return new JObject { { "id", guild.Log.Count + 1 }, { "userID", userID }, { "username", name }, { "activityType", type }, { "val1", val1 }, { "val2", val2 }, { "elapsedTime", 0 } };
        }

        private bool InGuild(User user)
        {
            return m_GuildOf.ContainsKey(user.ID);
        }

        private static JObject NotInGuild()
        {
            JObject reply = Error("not in a guild");
            reply["errorCode"] = NOT_IN_GUILD;
            return reply;
        }

        private JObject GuildMember(int id)
        {
            return m_Guild.Members.FirstOrDefault(member => (int)member["userID"] == id);
        }

        private JObject GuildReply(bool members)
        {
            JObject reply = Ok();
            JObject info = (JObject)m_Guild.Info.DeepClone();
            info["numMembers"] = m_Guild.Members.Count;
            reply["guildInfo"] = info;
            if (members)
            {
                reply["guildMembers"] = new JArray(m_Guild.Members.Select(member => member.DeepClone()));
            }
            reply["guildActivityLog"] = new JArray(m_Guild.Log.Select(entry => entry.DeepClone()));
            reply["joinRequests"] = new JArray();
            reply["msgs"] = new JArray(m_Guild.Chat.Select(chat => chat.ToString(Formatting.None)));
            reply["unopenedChests"] = new JArray();
            reply["gGifts"] = new JArray();
            return reply;
        }

        private JObject ChatReply(int after)
        {
            JObject reply = Ok();
            reply["msgs"] = new JArray(m_Guild.Chat.Where(chat => (int)chat["msgNum"] > after).Select(chat => chat.ToString(Formatting.None)));
            return reply;
        }

        private JObject LogReply()
        {
            JObject reply = Ok();
            reply["guildActivityLog"] = new JArray(m_Guild.Log.Select(entry => entry.DeepClone()));
            reply["joinRequests"] = new JArray();
            return reply;
        }

        private JObject GuildSendChat(User user, JObject message)
        {
            string text = (string)message["msg"];
            if (!InGuild(user) || string.IsNullOrEmpty(text))
            {
                return Error("no message");
            }
            m_Guild.Chat.Add(Chat(m_Guild, user.ID, (string)user.Data["username"], text));
            return ChatReply((int?)message["lastMsgNum"] ?? 0);
        }

        private JObject GuildJoinOpen(User user, JObject message)
        {
            if (InGuild(user) || (int?)message["guildID"] != (int)m_Guild.Info["guildID"] || (int)m_Guild.Info["guildType"] != 0)
            {
                return Error("cannot join");
            }
            m_GuildOf[user.ID] = (int)m_Guild.Info["guildID"];
            bool led = m_Guild.Members.Any(member => (int)member["rank"] == RANK_LEADER);
            m_Guild.Members.Add(Member(user.ID, (string)user.Data["username"], led ? RANK_MEMBER : RANK_LEADER));
            m_Guild.Log.Add(Log(m_Guild, user.ID, (string)user.Data["username"], 1, "", ""));
            JObject reply = GuildReply(true);
            reply["joinedGuildID"] = m_Guild.Info["guildID"];
            return reply;
        }

        private JObject GuildLeave(User user, JObject message)
        {
            if (!m_GuildOf.Remove(user.ID))
            {
                return NotInGuild();
            }
            m_Guild.Members.Remove(GuildMember(user.ID));
            return Ok();
        }

        // A member of higher rank moves another member's rank to any rank below its own.
        private JObject GuildAdjustRank(User user, JObject message)
        {
            JObject self = GuildMember(user.ID);
            JObject member = GuildMember((int?)message["memberID"] ?? 0);
            int rank = (int?)message["rank"] ?? 0;
            if (self == null || member == null || !s_Ranks.Contains(rank) || (int)member["rank"] >= (int)self["rank"] || rank >= (int)self["rank"])
            {
                return Error("cannot change rank");
            }
            member["rank"] = rank;
            return Ok();
        }

        private JObject GuildKick(User user, JObject message)
        {
            JObject self = GuildMember(user.ID);
            JObject member = GuildMember((int?)message["memberID"] ?? 0);
            if (self == null || member == null || (int)member["rank"] >= (int)self["rank"] || (int)self["rank"] <= 800)
            {
                return Error("cannot kick");
            }
            m_Guild.Members.Remove(member);
            m_GuildOf.Remove((int)member["userID"]);
            return Ok();
        }

        // Tokens of a hero feed the guild's titan: each gives the GSGuildDonation points of the hero's
        // rarity as titan exp and the player its coin reward. Exp passing a multiple of the level's
        // points_per_chest adds a chest; exp reaching the next level's exp_required raises the level.
        private JObject DonateTokens(User user, JObject message)
        {
            int tokenItemID, count;
            JObject items = Dict(user.Data, "items");
            string key = ((int?)message["tokenItemID"] ?? 0).ToString();
            JObject hero = TryInt(message["tokenItemID"], out tokenItemID) && tokenItemID > 0 ? m_Data.Rows("GSCharacter").FirstOrDefault(row => (int?)row["tokenItemID"] == tokenItemID) : null;
            JObject donation = hero == null ? null : m_Data.Rows("GSGuildDonation").FirstOrDefault(row => (int)(float)row["rarity"] == (int)hero["rarity"]);
            if (!InGuild(user) || donation == null || !TryInt(message["count"], out count) || count <= 0 || (long)(items[key] ?? 0) < count)
            {
                return Error("cannot donate");
            }
            items[key] = (long)items[key] - count;
            long coins = (long)donation["coinReward"] * count;
            AddTo(Dict(user.Data, "currency"), 2, coins);
            int points = (int)(float)donation["points"] * count;
            JObject info = m_Guild.Info;
            JObject titan = (JObject)info["titanList"][(string)info["guildTitanID"]];
            int exp = (int)info["currentTitanExp"] + points;
            int level = (int)info["currentTitanLvl"];
            JObject levelRow = m_Data.Rows("GSGuildTitanLevels").FirstOrDefault(row => (int)row["level"] == level);
            int perChest = levelRow == null ? 0 : (int)levelRow["points_per_chest"];
            JObject data = new JObject { { "points", points }, { "chestAdded", false } };
            if (perChest > 0 && exp / perChest > (int)info["currentTitanExpAtLastChest"] / perChest)
            {
                info["currentTitanExpAtLastChest"] = exp;
                data["chestAdded"] = true;
                data["chestTitanID"] = info["guildTitanID"];
                data["chestTitanExp"] = exp;
            }
            JObject next = m_Data.Rows("GSGuildTitanLevels").FirstOrDefault(row => (int)row["level"] == level + 1);
            if (next != null && exp >= (int)next["exp_required"])
            {
                level++;
                m_Guild.Log.Add(Log(m_Guild, user.ID, (string)user.Data["username"], 8, (string)info["guildTitanID"], level.ToString()));
            }
            info["currentTitanExp"] = exp;
            info["currentTitanLvl"] = level;
            titan["exp"] = exp;
            titan["level"] = level;
            JObject self = GuildMember(user.ID);
            self["guildPointsDonated"] = (int)(self["guildPointsDonated"] ?? 0) + points;
            m_Guild.Log.Add(Log(m_Guild, user.ID, (string)user.Data["username"], 5, count.ToString(), points.ToString()));
            data["titan"] = new JObject { { "level", level }, { "exp", exp } };
            JObject reply = Ok();
            reply["donationData"] = data;
            return reply;
        }
    }
}
