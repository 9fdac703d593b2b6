// The game server stand-in's guild messages: two sample guilds (members, titans, chat, activity log, join
// requests, gifts and each member's unopened titan chests), kept in memory and in the state file. A player may
// join the open one or ask to join the other; guild info, members, chat, log, rank changes, kicks, leaving,
// donations, chests, gifts, titan unlocks and the titan choice are answered from that state (the members' event
// points are answered in Leaderboards.cs).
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
        private const int RANK_OFFICER = 800;
        private const int RANK_MEMBER = 100;
        private const int GUILD_CHAT_UPDATE_SECONDS = 5;
        private const int GUILD_LOG_UPDATE_SECONDS = 10;
        private static readonly int[] s_Ranks = { 100, 500, 510, 520, 530, 540, 550, 800, 900, 1000 };

        private class GuildState
        {
            public JObject Info;
            public List<JObject> Members = new List<JObject>();
            public List<JObject> Chat = new List<JObject>();
            public List<JObject> Log = new List<JObject>();
            public List<JObject> JoinRequests = new List<JObject>();
            // Gifts to every member: {id, giftId, giverID, giverName, redeemedBy: [userID...]}.
            public List<JObject> Gifts = new List<JObject>();
            // Each member's unopened titan chests: {titanID, titanExp}.
            public Dictionary<int, List<JObject>> Chests = new Dictionary<int, List<JObject>>();
        }

        private List<GuildState> m_Guilds;

        // The open sample guild, the first of m_Guilds.
        private GuildState m_Guild;

        private void AddGuildMessages()
        {
            m_Guilds = m_Guilds ?? new List<GuildState> { SampleGuild(), SampleRequestGuild() };
            m_Guild = m_Guilds[0];
            m_UserMessages["GuildGetLocalGuildInfo"] = (user, message) => GuildOf(user) == null ? NotInGuild() : GuildReply(GuildOf(user), user, true);
            m_UserMessages["GuildGetOtherGuildInfo"] = (user, message) => FindGuild(message["guildID"]) == null ? Error("no guild") : GuildReply(FindGuild(message["guildID"]), user, (bool?)message["includeMembers"] ?? false);
            m_UserMessages["GuildGetChatMessages"] = (user, message) => GuildOf(user) == null ? NotInGuild() : ChatReply(GuildOf(user), (int?)message["lastMsgNum"] ?? 0);
            m_UserMessages["GuildSendChatMessage"] = GuildSendChat;
            m_UserMessages["GuildGetActivityLog"] = (user, message) => GuildOf(user) == null ? NotInGuild() : LogReply(GuildOf(user));
            m_UserMessages["GuildJoinOpen"] = GuildJoinOpen;
            m_UserMessages["GuildJoinRequest"] = GuildJoinRequest;
            m_UserMessages["GuildLeave"] = GuildLeave;
            m_UserMessages["GuildAdjustRank"] = GuildAdjustRank;
            m_UserMessages["GuildKickMember"] = GuildKick;
            m_UserMessages["DonateTokens"] = DonateTokens;
            m_UserMessages["GuildOpenChest"] = GuildOpenChest;
            m_UserMessages["getGuildItem"] = (user, message) => GuildOf(user) == null ? NotInGuild() : GiftsReply(GuildOf(user), user);
            m_UserMessages["GuildRedeemGift"] = GuildRedeemGift;
            m_UserMessages["GuildUnlockTitan"] = GuildUnlockTitan;
            m_UserMessages["GuildEdit"] = GuildEdit;
        }

        private GuildState SampleGuild()
        {
            GuildState guild = NewGuild(1, 0, "Sample Guild", "A guild for everyone");
            // This week's bonus hero: its tokens give twice the coins.
            guild.Info["donationBonus"] = new JObject { { "itemID", 201 } };
            // No leader yet: the first player to join leads it.
            guild.Members.Add(Member(2, "Brenna", RANK_OFFICER));
            guild.Members.Add(Member(3, "Corwin", RANK_MEMBER));
            guild.Chat.Add(Chat(guild, 2, "Brenna", "Welcome to the guild!"));
            // Corwin joined an hour ago; since then three donations of tokens.
            guild.Log.Add(Log(guild, 3, "Corwin", 1, "", "", 3600));
            guild.Log.Add(Log(guild, 2, "Brenna", 5, "201", "1", 1800));
            guild.Log.Add(Log(guild, 3, "Corwin", 5, "203", "1", 1200));
            guild.Log.Add(Log(guild, 2, "Brenna", 5, "210", "1", 600));
            guild.Gifts.Add(new JObject { { "id", 1 }, { "giftId", "gift_hero_pack" }, { "giverID", 2 }, { "giverName", "Brenna" }, { "redeemedBy", new JArray() } });
            guild.Gifts.Add(new JObject { { "id", 2 }, { "giftId", "gift_event_chest" }, { "giverID", 0 }, { "giverName", "" }, { "redeemedBy", new JArray() } });
            guild.Gifts.Add(new JObject { { "id", 3 }, { "giftId", "gift_event_chest" }, { "giverID", 0 }, { "giverName", "" }, { "redeemedBy", new JArray() } });
            return guild;
        }

        // A guild that takes members by request only.
        private GuildState SampleRequestGuild()
        {
            GuildState guild = NewGuild(2, 1, "Closed Circle", "Ask to join");
            guild.Members.Add(Member(4, "Dagny", RANK_LEADER));
            return guild;
        }

        private static GuildState NewGuild(int id, int type, string name, string description)
        {
            GuildState guild = new GuildState();
            guild.Info = new JObject
            {
                { "guildID", id }, { "guildType", type }, { "name", name }, { "guildTitanID", 295 },
                { "currentTitanDBID", 1 }, { "currentTitanLvl", 1 }, { "currentTitanExp", 0 }, { "currentTitanExpAtLastChest", 0 },
                { "description", description }, { "minPlayerLevel", 1 }, { "language", 0 }, { "flag", 0 }, { "flagColour", 0 },
                { "titanList", new JObject { { "295", Titan(id, 295) } } },
            };
            return guild;
        }

        private static JObject Titan(int guildID, int titanID)
        {
            return new JObject { { "guildID", guildID }, { "titanDBID", titanID }, { "titanID", titanID }, { "level", 1 }, { "exp", 0 }, { "expAtLastChest", 0 } };
        }

        private static JObject Member(int id, string name, int rank)
        {
            return new JObject { { "userID", id }, { "username", name }, { "level", 1 }, { "rank", rank }, { "timeSinceActive", 0 } };
        }

        private static JObject Chat(GuildState guild, int userID, string name, string text)
        {
            return new JObject { { "msgNum", guild.Chat.Count + 1 }, { "userID", userID }, { "username", name }, { "msg", text }, { "ts", Now() } };
        }

        // An entry made age seconds ago (ts).
        private static JObject Log(GuildState guild, int userID, string name, int type, string val1, string val2, long age = 0)
        {
            return new JObject { { "id", guild.Log.Count + 1 }, { "userID", userID }, { "username", name }, { "activityType", type }, { "val1", val1 }, { "val2", val2 }, { "ts", Now() - age } };
        }

        // The log newest first, each entry with the seconds since it was made (elapsedTime).
        private static JArray LogEntries(GuildState guild)
        {
            JArray entries = new JArray();
            for (int i = guild.Log.Count - 1; i >= 0; i--)
            {
                JObject entry = (JObject)guild.Log[i].DeepClone();
                entry["elapsedTime"] = Now() - ((long?)entry["ts"] ?? Now());
                entries.Add(entry);
            }
            return entries;
        }

        private GuildState GuildOf(User user)
        {
            return m_Guilds.FirstOrDefault(guild => GuildMember(guild, user.ID) != null);
        }

        private bool InGuild(User user)
        {
            return GuildOf(user) != null;
        }

        private GuildState FindGuild(JToken id)
        {
            return m_Guilds.FirstOrDefault(guild => (int?)id == (int)guild.Info["guildID"]);
        }

        private static JObject NotInGuild()
        {
            JObject reply = Error("not in a guild");
            reply["errorCode"] = NOT_IN_GUILD;
            return reply;
        }

        private static JObject GuildMember(GuildState guild, int id)
        {
            return guild.Members.FirstOrDefault(member => (int)member["userID"] == id);
        }

        private static JObject GuildInfo(GuildState guild)
        {
            JObject info = (JObject)guild.Info.DeepClone();
            info["numMembers"] = guild.Members.Count;
            return info;
        }

        // The login reply's guild part: the player's guild, its gifts and the poll intervals.
        private void GuildLogin(User user, JObject reply)
        {
            GuildState guild = GuildOf(user);
            reply["guild_chat_update_time"] = GUILD_CHAT_UPDATE_SECONDS;
            reply["guild_activity_log_update_time"] = GUILD_LOG_UPDATE_SECONDS;
            if (guild != null)
            {
                reply["guildInfo"] = GuildInfo(guild);
                reply["gGifts"] = Gifts(guild, user);
            }
        }

        private JObject GuildReply(GuildState guild, User user, bool members)
        {
            JObject reply = Ok();
            reply["guildInfo"] = GuildInfo(guild);
            if (members)
            {
                reply["guildMembers"] = new JArray(guild.Members.Select(member => member.DeepClone()));
            }
            if (GuildMember(guild, user.ID) != null)
            {
                reply["guildActivityLog"] = LogEntries(guild);
                reply["joinRequests"] = new JArray(guild.JoinRequests.Select(request => request.DeepClone()));
                reply["msgs"] = new JArray(guild.Chat.Select(chat => chat.ToString(Formatting.None)));
                reply["unopenedChests"] = new JArray(Chests(guild, user.ID).Select(chest => chest.DeepClone()));
                reply["gGifts"] = Gifts(guild, user);
            }
            return reply;
        }

        private static List<JObject> Chests(GuildState guild, int userID)
        {
            if (!guild.Chests.ContainsKey(userID))
            {
                guild.Chests[userID] = new List<JObject>();
            }
            return guild.Chests[userID];
        }

        // The guild's gifts that the player has not redeemed.
        private static JArray Gifts(GuildState guild, User user)
        {
            return new JArray(guild.Gifts.Where(gift => !gift["redeemedBy"].Values<int>().Contains(user.ID))
                .Select(gift => new JObject { { "id", gift["id"] }, { "giftId", gift["giftId"] }, { "giverID", gift["giverID"] }, { "giverName", gift["giverName"] } }));
        }

        private static JObject GiftsReply(GuildState guild, User user)
        {
            JObject reply = Ok();
            reply["gGifts"] = Gifts(guild, user);
            return reply;
        }

        private static JObject ChatReply(GuildState guild, int after)
        {
            JObject reply = Ok();
            reply["msgs"] = new JArray(guild.Chat.Where(chat => (int)chat["msgNum"] > after).Select(chat => chat.ToString(Formatting.None)));
            return reply;
        }

        private static JObject LogReply(GuildState guild)
        {
            JObject reply = Ok();
            reply["guildActivityLog"] = LogEntries(guild);
            reply["joinRequests"] = new JArray(guild.JoinRequests.Select(request => request.DeepClone()));
            return reply;
        }

        private JObject GuildSendChat(User user, JObject message)
        {
            GuildState guild = GuildOf(user);
            string text = (string)message["msg"];
            if (guild == null || string.IsNullOrEmpty(text))
            {
                return Error("no message");
            }
            guild.Chat.Add(Chat(guild, user.ID, (string)user.Data["username"], text));
            return ChatReply(guild, (int?)message["lastMsgNum"] ?? 0);
        }

        private JObject GuildJoinOpen(User user, JObject message)
        {
            GuildState guild = FindGuild(message["guildID"]);
            if (GuildOf(user) != null || guild == null || (int)guild.Info["guildType"] != 0)
            {
                return Error("cannot join");
            }
            bool led = guild.Members.Any(member => (int)member["rank"] == RANK_LEADER);
            guild.Members.Add(Member(user.ID, (string)user.Data["username"], led ? RANK_MEMBER : RANK_LEADER));
            guild.JoinRequests.RemoveAll(request => (int)request["userID"] == user.ID);
            guild.Log.Add(Log(guild, user.ID, (string)user.Data["username"], 1, "", ""));
            JObject reply = GuildReply(guild, user, true);
            reply["joinedGuildID"] = guild.Info["guildID"];
            return reply;
        }

        // A guild that takes requests keeps one request a player; its members see it with the log.
        private JObject GuildJoinRequest(User user, JObject message)
        {
            GuildState guild = FindGuild(message["guildID"]);
            if (GuildOf(user) != null || guild == null || (int)guild.Info["guildType"] != 1)
            {
                return Error("cannot ask to join");
            }
            if (!guild.JoinRequests.Any(request => (int)request["userID"] == user.ID))
            {
                guild.JoinRequests.Add(new JObject { { "userID", user.ID }, { "username", user.Data["username"] }, { "level", Level(user) }, { "elapsedTime", 0 } });
            }
            return Ok();
        }

        private JObject GuildLeave(User user, JObject message)
        {
            GuildState guild = GuildOf(user);
            if (guild == null)
            {
                return NotInGuild();
            }
            guild.Members.Remove(GuildMember(guild, user.ID));
            guild.Chests.Remove(user.ID);
            return Ok();
        }

        // A member of higher rank moves another member's rank to any rank below its own.
        private JObject GuildAdjustRank(User user, JObject message)
        {
            GuildState guild = GuildOf(user);
            JObject self = guild == null ? null : GuildMember(guild, user.ID);
            JObject member = guild == null ? null : GuildMember(guild, (int?)message["memberID"] ?? 0);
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
            GuildState guild = GuildOf(user);
            JObject self = guild == null ? null : GuildMember(guild, user.ID);
            JObject member = guild == null ? null : GuildMember(guild, (int?)message["memberID"] ?? 0);
            if (self == null || member == null || (int)member["rank"] >= (int)self["rank"] || (int)self["rank"] <= RANK_OFFICER)
            {
                return Error("cannot kick");
            }
            guild.Members.Remove(member);
            guild.Chests.Remove((int)member["userID"]);
            return Ok();
        }

        // Tokens of a hero feed the guild's titan: each gives the GSGuildDonation points of the hero's
        // rarity as titan exp and the player its coin reward (twice that for the guild's bonus hero). Exp passing a multiple of the level's
        // points_per_chest gives every member a chest; exp reaching the next level's exp_required raises the level.
        // The reply carries the player's new coins and the new count of the tokens given.
        private JObject DonateTokens(User user, JObject message)
        {
            int tokenItemID, count;
            GuildState guild = GuildOf(user);
            JObject items = Dict(user.Data, "items");
            string key = ((int?)message["tokenItemID"] ?? 0).ToString();
            JObject hero = TryInt(message["tokenItemID"], out tokenItemID) && tokenItemID > 0 ? m_Data.Rows("GSCharacter").FirstOrDefault(row => (int?)row["tokenItemID"] == tokenItemID) : null;
            JObject donation = hero == null ? null : m_Data.Rows("GSGuildDonation").FirstOrDefault(row => (int)(float)row["rarity"] == (int)hero["rarity"]);
            if (guild == null || donation == null || !TryInt(message["count"], out count) || count <= 0 || (long)(items[key] ?? 0) < count)
            {
                return Error("cannot donate");
            }
            AddTo(items, tokenItemID, -count);
            long coins = (long)donation["coinReward"] * count * ((int?)guild.Info["donationBonus"]?["itemID"] == tokenItemID ? 2 : 1);
            AddTo(Dict(user.Data, "currency"), COINS, coins);
            int points = (int)(float)donation["points"] * count;
            JObject info = guild.Info;
            JObject titan = (JObject)info["titanList"][(string)info["guildTitanID"]];
            int exp = (int)info["currentTitanExp"] + points;
            int level = (int)info["currentTitanLvl"];
            JObject levelRow = m_Data.Rows("GSGuildTitanLevels").FirstOrDefault(row => (int)row["level"] == level);
            int perChest = levelRow == null ? 0 : (int)levelRow["points_per_chest"];
            JObject data = new JObject { { "points", points }, { "chestAdded", false } };
            if (perChest > 0 && exp / perChest > (int)info["currentTitanExpAtLastChest"] / perChest)
            {
                info["currentTitanExpAtLastChest"] = exp;
                titan["expAtLastChest"] = exp;
                data["chestAdded"] = true;
                data["chestTitanID"] = info["guildTitanID"];
                data["chestTitanExp"] = exp;
                foreach (JObject member in guild.Members)
                {
                    Chests(guild, (int)member["userID"]).Add(new JObject { { "titanID", info["guildTitanID"] }, { "titanExp", exp } });
                }
            }
            JObject next = m_Data.Rows("GSGuildTitanLevels").FirstOrDefault(row => (int)row["level"] == level + 1);
            if (next != null && exp >= (int)next["exp_required"])
            {
                level++;
                guild.Log.Add(Log(guild, user.ID, (string)user.Data["username"], 8, (string)info["guildTitanID"], level.ToString()));
            }
            info["currentTitanExp"] = exp;
            info["currentTitanLvl"] = level;
            titan["exp"] = exp;
            titan["level"] = level;
            JObject self = GuildMember(guild, user.ID);
            self["guildPointsDonated"] = (int)(self["guildPointsDonated"] ?? 0) + points;
            guild.Log.Add(Log(guild, user.ID, (string)user.Data["username"], 5, tokenItemID.ToString(), count.ToString()));
            data["titan"] = new JObject { { "level", level }, { "exp", exp } };
            JObject reply = Ok();
            reply["donationData"] = data;
            reply["currency"] = Dict(user.Data, "currency").DeepClone();
            reply["items"] = new JObject { { key, items[key] } };
            return reply;
        }

        // Opens one of the player's unopened chests: the GSGuildTitanReward items of the titan at its level.
        private JObject GuildOpenChest(User user, JObject message)
        {
            GuildState guild = GuildOf(user);
            List<JObject> chests = guild == null ? new List<JObject>() : Chests(guild, user.ID);
            JObject chest = chests.FirstOrDefault(c => (int)c["titanExp"] == ((int?)message["titanExp"] ?? -1) && (int)c["titanID"] == ((int?)message["titanID"] ?? 0));
            if (chest == null)
            {
                return Error("no chest");
            }
            chests.Remove(chest);
            JToken titan = guild.Info["titanList"][(string)chest["titanID"]];
            int level = titan == null ? 1 : (int)titan["level"];
            JObject reward = m_Data.Rows("GSGuildTitanReward").FirstOrDefault(row => (int)row["titanID"] == (int)chest["titanID"] && (int)row["level"] == level);
            JObject reply = Ok();
            foreach (string slot in new[] { "itemID_1", "itemID_2", "itemID_3" })
            {
                if (reward != null && (int)(reward[slot] ?? 0) != 0)
                {
                    GrantItem(user, (int)reward[slot], 1, reply);
                }
            }
            reply["currency"] = Dict(user.Data, "currency").DeepClone();
            return reply;
        }

        // Redeems a gift (with all, every unredeemed gift of its kind): each gives its GSGuildGifts reward item.
        private JObject GuildRedeemGift(User user, JObject message)
        {
            GuildState guild = GuildOf(user);
            JObject gift = guild == null ? null : guild.Gifts.FirstOrDefault(g => (int)g["id"] == ((int?)message["id"] ?? 0) && !g["redeemedBy"].Values<int>().Contains(user.ID));
            JObject row = gift == null ? null : m_Data.Row("GSGuildGifts", "name_id", gift["giftId"]);
            if (row == null)
            {
                return Error("no gift");
            }
            bool all = (bool?)message["all"] ?? false;
            JObject reply = Ok();
            foreach (JObject redeemed in guild.Gifts.Where(g => g == gift || (all && (string)g["giftId"] == (string)gift["giftId"] && !g["redeemedBy"].Values<int>().Contains(user.ID))).ToList())
            {
                ((JArray)redeemed["redeemedBy"]).Add(user.ID);
                GrantItem(user, (int)row["reward_item_id"], 1, reply);
            }
            reply["currency"] = Dict(user.Data, "currency").DeepClone();
            return reply;
        }

        // An officer or higher buys a titan for the guild with coins (GSGuildTitan unlock_cost_coins).
        private JObject GuildUnlockTitan(User user, JObject message)
        {
            GuildState guild = GuildOf(user);
            JObject self = guild == null ? null : GuildMember(guild, user.ID);
            JObject row = m_Data.Row("GSGuildTitan", "id", ((int?)message["titanID"] ?? 0).ToString());
            if (self == null || (int)self["rank"] <= RANK_OFFICER || row == null || guild.Info["titanList"][(string)row["id"]] != null || Currency(user, COINS) < (long)row["unlock_cost_coins"])
            {
                return Error("cannot unlock titan");
            }
            AddTo(Dict(user.Data, "currency"), COINS, -(long)row["unlock_cost_coins"]);
            guild.Info["titanList"][(string)row["id"]] = Titan((int)guild.Info["guildID"], int.Parse((string)row["id"]));
            JObject reply = Ok();
            reply["currency"] = Dict(user.Data, "currency").DeepClone();
            return reply;
        }

        // An officer or higher edits the guild: the titan it feeds, one it has unlocked.
        private JObject GuildEdit(User user, JObject message)
        {
            GuildState guild = GuildOf(user);
            JObject self = guild == null ? null : GuildMember(guild, user.ID);
            JToken titan = self == null ? null : guild.Info["titanList"][((int?)message["titanID"] ?? 0).ToString()];
            if (self == null || (int)self["rank"] <= RANK_OFFICER || titan == null)
            {
                return Error("cannot edit guild");
            }
            guild.Info["guildTitanID"] = titan["titanID"];
            guild.Info["currentTitanDBID"] = titan["titanDBID"];
            guild.Info["currentTitanLvl"] = titan["level"];
            guild.Info["currentTitanExp"] = titan["exp"];
            guild.Info["currentTitanExpAtLastChest"] = titan["expAtLastChest"];
            JObject reply = Ok();
            reply["guildInfo"] = GuildInfo(guild);
            return reply;
        }
    }
}
