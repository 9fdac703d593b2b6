// The game server stand-in's accounts and messages: users kept in memory (and in a state file when
// one is given, so that a player stays known across runs), each message answered from the request
// and that state. Messages other than user.create, user.login and the social-link
// checks must carry the userID, pass and sessionID of a signed-in user.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal partial class Accounts
    {
        private class User
        {
            public int ID;
            public string Pass;
            // The passwords of the devices that took this account over (OverrideFB), accepted beside Pass.
            public List<string> OtherPasses = new List<string>();
            public string Session;
            public string FlareID;
            public string FlarePass;
            public string AbTest;
            public string FacebookID;
            // Profile counters (battlesWon, pvpWins) for the login reply's stats.
            public JObject Stats;
            // Daily reward calendar: its first day (unix seconds at UTC midnight, 0 = none), the
            // days claimed and the unix day of the last claim.
            public long DailyStart;
            public int DailyClaimed;
            public long DailyLastClaim;
            // The userData of the login reply: username, exp, keys, units, items, currency, pets...
            public JObject Data;
        }

        private const int SECONDS_PER_DAY = 86400;
        private const int DAILY_REWARD_ID = 1;

        private readonly GameData m_Data;
        private readonly object m_Lock = new object();
        private Dictionary<int, User> m_Users = new Dictionary<int, User>();
        private Dictionary<string, int> m_PlatformLinks = new Dictionary<string, int>();
        private Dictionary<string, int> m_FacebookLinks = new Dictionary<string, int>();
        private readonly List<JObject> m_Feedback = new List<JObject>();
        private readonly Dictionary<string, Func<User, JObject, JObject>> m_UserMessages;
        private int m_NextUserID = 1001;
        private int m_NextObjectID = 1;
        private readonly string m_StateFile;

        // What the state file holds.
        private class State
        {
            public Dictionary<int, User> Users;
            public Dictionary<string, int> PlatformLinks;
            public Dictionary<string, int> FacebookLinks;
            public int NextUserID;
            public int NextObjectID;
            public List<GuildState> Guilds;
        }

        public Accounts(GameData data, string stateFile)
        {
            m_Data = data;
            m_StateFile = stateFile;
            if (m_StateFile != null && System.IO.File.Exists(m_StateFile))
            {
                State state = JsonConvert.DeserializeObject<State>(System.IO.File.ReadAllText(m_StateFile));
                m_Users = state.Users;
                m_PlatformLinks = state.PlatformLinks;
                m_FacebookLinks = state.FacebookLinks;
                m_NextUserID = state.NextUserID;
                m_NextObjectID = state.NextObjectID;
                m_Guilds = state.Guilds;
            }
            m_UserMessages = new Dictionary<string, Func<User, JObject, JObject>>
            {
                { "addKey", AddKey },
                { "addKeys", AddKeys },
                { "giveUserExp", GiveUserExp },
                { "getDailyReward", GetDailyReward },
                { "feedback", Feedback },
                { "LinkFB", LinkFB },
                { "OverrideFB", OverrideFB },
            };
            AddBattleMessages();
            AddShopMessages();
            AddVillageMessages();
            AddStoreMessages();
            AddGuildMessages();
            AddTeamMessages();
            AddLeaderboardMessages();
            AddHeroMessages();
            AddEventMessages();
        }

        public string Handle(string body)
        {
            JObject message = JObject.Parse(body);
            string cmd = (string)message["cmd"];
            JObject reply;
            lock (m_Lock)
            {
                Func<User, JObject, JObject> handler;
                if (cmd == "user.create")
                {
                    reply = Create(message);
                }
                else if (cmd == "user.login")
                {
                    reply = Login(message);
                }
                else if (cmd == "checkLinkedAccounts")
                {
                    reply = CheckLinkedAccounts(message);
                }
                else if (cmd == "removeSocialLink")
                {
                    reply = RemoveSocialLink(message);
                }
                else if (cmd == null || !m_UserMessages.TryGetValue(cmd, out handler))
                {
                    reply = Error("unknown cmd");
                }
                else
                {
                    User user = Find(message["userID"], (string)message["pass"]);
                    bool signedIn = user != null && user.Session != null && user.Session == (string)message["sessionID"];
                    reply = signedIn ? handler(user, message) : Error("not signed in");
                }
                SaveState();
            }
            return reply.ToString(Formatting.None);
        }

        private void SaveState()
        {
            if (m_StateFile == null)
            {
                return;
            }
            State state = new State();
            state.Users = m_Users;
            state.PlatformLinks = m_PlatformLinks;
            state.FacebookLinks = m_FacebookLinks;
            state.NextUserID = m_NextUserID;
            state.NextObjectID = m_NextObjectID;
            state.Guilds = m_Guilds;
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(m_StateFile)));
            System.IO.File.WriteAllText(m_StateFile, JsonConvert.SerializeObject(state));
        }

        public static JObject Error(string text)
        {
            JObject reply = new JObject();
            reply["success"] = false;
            reply["error"] = text;
            return reply;
        }

        private static JObject Ok()
        {
            JObject reply = new JObject();
            reply["success"] = true;
            return reply;
        }

        // Account

        private JObject Create(JObject message)
        {
            User user = new User();
            user.ID = m_NextUserID++;
            user.Pass = Secret();
            user.FlareID = "flare" + user.ID;
            user.FlarePass = Secret();
            user.AbTest = user.ID % 2 == 0 ? "A" : "B";

            JObject template = m_Data.NewUser;
            user.Stats = JObject.Parse("{\"battlesWon\":0,\"pvpWins\":0}");
            user.Data = (JObject)template.DeepClone();
            user.Data["username"] = (string)template["username"] + user.ID;
            user.Data["creationTimestamp"] = Now();
            JObject units = new JObject();
            foreach (JObject unit in template["units"])
            {
                JObject copy = (JObject)unit.DeepClone();
                copy["unitKeys"] = copy["unitKeys"] ?? new JObject();
                units[(m_NextObjectID++).ToString(CultureInfo.InvariantCulture)] = copy;
            }
            user.Data["units"] = units;
            JObject pets = new JObject();
            foreach (JObject pet in template["pets"])
            {
                JObject copy = (JObject)pet.DeepClone();
                copy["petID"] = m_NextObjectID++;
                pets[(string)copy["petID"]] = copy;
            }
            user.Data["pets"] = pets;
            m_Users[user.ID] = user;
            bool linked = LinkPlatform(message, user);

            JObject reply = Ok();
            reply["loginType"] = linked ? 1 : 0;
            reply["userID"] = user.ID;
            reply["pass"] = user.Pass;
            reply["flarePlatformUserID"] = user.FlareID;
            reply["flarePass"] = user.FlarePass;
            reply["abTest"] = user.AbTest;
            return reply;
        }

        private JObject Login(JObject message)
        {
            User user = Find(message["userID"], (string)message["pass"]);
            if (user == null)
            {
                JObject error = Error("wrong user ID or password");
                error["errorCode"] = 2;
                return error;
            }
            user.Session = Secret();
            LinkPlatform(message, user);

            JObject reply = Ok();
            reply["DBTime"] = Now();
            JObject userData = (JObject)user.Data.DeepClone();
            userData["userID"] = user.ID;
            reply["userData"] = userData;
            JObject flare = Ok();
            flare["statusCode"] = 200;
            flare["platformUserId"] = user.FlareID;
            flare["password"] = user.FlarePass;
            flare["status"] = "ok";
            flare["sessionId"] = user.Session;
            flare["countryFromIp"] = "";
            reply["flare"] = flare;
            JObject stats = (JObject)user.Stats.DeepClone();
            stats["heroesCollected"] = user.Data["units"].Values().Select(unit => (int)unit["classID"]).Distinct().Count();
            reply["stats"] = stats;
            JObject eventData = new JObject();
            eventData["events"] = new JObject();
            reply["eventData"] = eventData;
            // The draft dungeon's run: the user's heroes drafted at full health, through the campaign's battles.
            JObject dungeon = new JObject();
            dungeon["battleIndex"] = 0;
            dungeon["battleIDs"] = new JArray(m_Data.Rows("BattleDBItem").Select(row => (int)row["id"]));
            dungeon["draft"] = new JArray(Dict(user.Data, "units").Properties().Select(unit => new JObject { { "unitID", int.Parse(unit.Name, CultureInfo.InvariantCulture) }, { "characterID", m_Data.Row("GSCharacter", "classID", unit.Value["classID"])["id"] }, { "hpPct", 1 } }));
            reply["dungeonInfo"] = dungeon;
            GuildLogin(user, reply);
            return reply;
        }

        /// <summary>
        /// The platform identity sent with user.create or user.login becomes linked to the user
        /// when no account holds it yet. True when it is linked to this user.
        /// </summary>
        private bool LinkPlatform(JObject message, User user)
        {
            string platformID = (string)message["playerId"] ?? (string)message["googlePlayID"];
            if (string.IsNullOrEmpty(platformID))
            {
                return false;
            }
            if (!m_PlatformLinks.ContainsKey(platformID))
            {
                m_PlatformLinks[platformID] = user.ID;
            }
            return m_PlatformLinks[platformID] == user.ID;
        }

        private JObject CheckLinkedAccounts(JObject message)
        {
            string platformID = (string)message["platformID"];
            if (string.IsNullOrEmpty(platformID))
            {
                return Error("no platformID");
            }
            JObject reply = Ok();
            int linkedID;
            if (m_PlatformLinks.TryGetValue(platformID, out linkedID))
            {
                User linked = m_Users[linkedID];
                JObject account = new JObject();
                account["userID"] = linked.ID;
                account["username"] = linked.Data["username"];
                account["level"] = Level(linked);
                account["platform"] = message["platform"];
                account["platformID"] = platformID;
                account["password"] = linked.Pass;
                reply["accountConflicts"] = account;
            }
            return reply;
        }

        private JObject RemoveSocialLink(JObject message)
        {
            string platformID = (string)message["platformID"];
            User linked = Find(message["linkedUserID"], (string)message["linkedPass"]);
            int linkedID;
            if (platformID == null || linked == null || !m_PlatformLinks.TryGetValue(platformID, out linkedID) || linkedID != linked.ID)
            {
                return Error("no such link");
            }
            m_PlatformLinks.Remove(platformID);
            return Ok();
        }

        /// <summary>
        /// Links the Facebook id to the user. A conflict of type 0 names the account that already
        /// holds the id (possibly this one); type 1 means this account holds another id.
        /// </summary>
        private JObject LinkFB(User user, JObject message)
        {
            string facebookID = (string)message["fbUserID"];
            if (string.IsNullOrEmpty(facebookID))
            {
                return Error("no fbUserID");
            }
            JObject reply = Ok();
            int ownerID;
            if (m_FacebookLinks.TryGetValue(facebookID, out ownerID))
            {
                reply["conflict"] = true;
                reply["conflictType"] = 0;
                reply["existingUser"] = Existing(m_Users[ownerID]);
            }
            else if (user.FacebookID != null)
            {
                reply["conflict"] = true;
                reply["conflictType"] = 1;
            }
            else
            {
                m_FacebookLinks[facebookID] = user.ID;
                user.FacebookID = facebookID;
                reply["conflict"] = false;
            }
            return reply;
        }

        /// <summary>
        /// Resolves a LinkFB conflict. When another account holds the id, the reply names it and that
        /// account accepts this device's password from then on, so that the game can switch to it with
        /// the password it keeps; otherwise the id moves to this account.
        /// </summary>
        private JObject OverrideFB(User user, JObject message)
        {
            string facebookID = (string)message["fbUserID"];
            if (string.IsNullOrEmpty(facebookID))
            {
                return Error("no fbUserID");
            }
            JObject reply = Ok();
            int ownerID;
            if (m_FacebookLinks.TryGetValue(facebookID, out ownerID) && ownerID != user.ID)
            {
                User owner = m_Users[ownerID];
                if (!owner.OtherPasses.Contains(user.Pass))
                {
                    owner.OtherPasses.Add(user.Pass);
                }
                reply["existingUser"] = Existing(owner);
                return reply;
            }
            if (user.FacebookID != null)
            {
                m_FacebookLinks.Remove(user.FacebookID);
            }
            m_FacebookLinks[facebookID] = user.ID;
            user.FacebookID = facebookID;
            reply["existingUser"] = Existing(user);
            return reply;
        }

        private JObject Existing(User user)
        {
            JObject existing = new JObject();
            existing["id"] = user.ID;
            existing["username"] = user.Data["username"];
            existing["level"] = Level(user);
            return existing;
        }

        private JObject Feedback(User user, JObject message)
        {
            string text = (string)message["text"];
            if (string.IsNullOrWhiteSpace(text))
            {
                return Error("empty feedback");
            }
            JObject feedback = new JObject();
            feedback["userID"] = user.ID;
            feedback["text"] = text;
            feedback["platform"] = message["platform"];
            feedback["model"] = message["model"];
            feedback["os"] = message["os"];
            feedback["ts"] = Now();
            m_Feedback.Add(feedback);
            return Ok();
        }

        // Progress

        private JObject AddKey(User user, JObject message)
        {
            int key;
            if (!TryInt(message["key"], out key))
            {
                return Error("no key");
            }
            GiveKey(user, key);
            JObject reply = Ok();
            reply["keysAdded"] = new JArray(key);
            return reply;
        }

        private JObject AddKeys(User user, JObject message)
        {
            JArray keys = message["keys"] as JArray;
            if (keys == null)
            {
                return Error("no keys");
            }
            foreach (JToken token in keys)
            {
                int key;
                if (!TryInt(token, out key))
                {
                    return Error("bad key " + token);
                }
                GiveKey(user, key);
            }
            JObject reply = Ok();
            reply["keysAdded"] = keys;
            return reply;
        }

        private static void GiveKey(User user, int key)
        {
            JObject keys = Dict(user.Data, "keys");
            string name = key.ToString(CultureInfo.InvariantCulture);
            if (keys[name] == null)
            {
                keys[name] = 1;
            }
        }

        private JObject GiveUserExp(User user, JObject message)
        {
            long exp;
            if (message["exp"] == null || !long.TryParse(message["exp"].ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out exp) || exp < 0)
            {
                return Error("bad exp");
            }
            user.Data["exp"] = (long)(user.Data["exp"] ?? 0) + exp;
            JObject reply = Ok();
            reply["exp"] = user.Data["exp"];
            reply["level"] = Level(user);
            return reply;
        }

        /// <summary>
        /// The daily reward calendar (DailyItemReward rows of track 1): the first call of each UTC
        /// day grants the next unclaimed day's items. A calendar lasts as many days as the track
        /// has, then a new one starts. The claim flag is not needed to grant. The calendar features
        /// the hero of the first summon key (GSSummonKey).
        /// </summary>
        private JObject GetDailyReward(User user, JObject message)
        {
            List<JObject> rows = m_Data.Rows("DailyItemReward").Where(row => (int)row["dailyRewardID"] == DAILY_REWARD_ID).ToList();
            if (rows.Count == 0)
            {
                return Error("no daily rewards");
            }
            int totalDays = rows.Max(row => (int)row["day"]);
            long now = Now();
            long today = now / SECONDS_PER_DAY;
            if (user.DailyStart == 0 || today - user.DailyStart / SECONDS_PER_DAY >= totalDays)
            {
                user.DailyStart = today * SECONDS_PER_DAY;
                user.DailyClaimed = 0;
            }
            int realDay = (int)(today - user.DailyStart / SECONDS_PER_DAY) + 1;

            JObject reply = Ok();
            if (user.DailyLastClaim < today && user.DailyClaimed < totalDays)
            {
                user.DailyLastClaim = today;
                user.DailyClaimed++;
                JArray added = new JArray();
                foreach (JObject row in rows.Where(row => (int)row["day"] == user.DailyClaimed))
                {
                    int itemID = (int)row["itemID"];
                    AddTo(Dict(user.Data, "items"), itemID, 1);
                    JObject item = new JObject();
                    item["itemID"] = itemID;
                    item["quantity"] = 1;
                    added.Add(item);
                }
                reply["itemsAdded"] = added;
            }
            JObject calendar = new JObject();
            calendar["dailyRewardID"] = DAILY_REWARD_ID;
            calendar["dayClaimed"] = user.DailyClaimed;
            calendar["realDay"] = realDay;
            calendar["startTs"] = user.DailyStart;
            JObject summonKey = m_Data.Rows("GSSummonKey").FirstOrDefault();
            calendar["GSSummonKeyID"] = summonKey != null ? summonKey["id"] : null;
            reply["dailyRewardJson"] = calendar.ToString(Formatting.None);
            reply["remainingSecsUntilNextDay"] = SECONDS_PER_DAY - now % SECONDS_PER_DAY;
            reply["totalDays"] = totalDays;
            reply["totalLimitSecs"] = totalDays * SECONDS_PER_DAY;
            return reply;
        }

        // Helpers

        private User Find(JToken userID, string pass)
        {
            int id;
            User user;
            if (!TryInt(userID, out id) || !m_Users.TryGetValue(id, out user) || (user.Pass != pass && !user.OtherPasses.Contains(pass)))
            {
                return null;
            }
            return user;
        }

        private int Level(User user)
        {
            return m_Data.AccountLevel((long)(user.Data["exp"] ?? 0));
        }

        private static JObject Dict(JObject data, string name)
        {
            if (!(data[name] is JObject))
            {
                data[name] = new JObject();
            }
            return (JObject)data[name];
        }

        private static void AddTo(JObject dict, int id, long amount)
        {
            string name = id.ToString(CultureInfo.InvariantCulture);
            dict[name] = (long)(dict[name] ?? 0) + amount;
        }

        private static bool TryInt(JToken token, out int value)
        {
            value = 0;
            return token != null && token.Type != JTokenType.Null
                && int.TryParse(token.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        private static string Secret()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();
        }

        private static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}
