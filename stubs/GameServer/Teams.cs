// The game server stand-in's team messages: side quests (the user's quests, starting one with a
// team) and the arena (a new opponent, the defending team, starting a match). Answered from the
// request, the users' state and the static tables (SideQuest, GSCharacter, GSProperties).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal partial class Accounts
    {
        private void AddTeamMessages()
        {
            m_UserMessages["sideQuestGetQuests"] = (user, message) => SideQuestReply(user);
            m_UserMessages["sideQuestStart"] = SideQuestStart;
            m_UserMessages["pvpNewOpponent"] = PvpNewOpponent;
            m_UserMessages["pvpFindOpponent"] = PvpFindOpponent;
            m_UserMessages["pvpSetPVPDefender"] = PvpSetDefender;
            m_UserMessages["pvpStartMatch"] = (user, message) => StartMatch(user, message, false);
            m_UserMessages["tournamentStartMatch"] = (user, message) => StartMatch(user, message, true);
            // The arena's defenders who are no players: accounts nobody signs in to (no password),
            // made once from the ArenaDefender rows.
            foreach (JObject row in m_Data.Rows("ArenaDefender"))
            {
                int id = (int)row["userID"];
                if (m_Users.ContainsKey(id))
                {
                    continue;
                }
                User defender = new User { ID = id, Stats = JObject.Parse("{\"battlesWon\":0,\"pvpWins\":0}"), Data = new JObject() };
                defender.Data["username"] = row["username"];
                defender.Data["exp"] = row["exp"];
                defender.Data["numTrophies"] = row["numTrophies"];
                JObject units = new JObject();
                foreach (JObject unit in row["units"])
                {
                    JObject copy = (JObject)unit.DeepClone();
                    copy["unitKeys"] = new JObject();
                    units[(m_NextObjectID++).ToString(CultureInfo.InvariantCulture)] = copy;
                }
                defender.Data["units"] = units;
                defender.Data["pets"] = new JObject();
                m_Users[id] = defender;
            }
        }

        // Arena state of a user: the opponent offered and not yet fought, and the paid refreshes of
        // one UTC day.
        private class Arena
        {
            public int OpponentID;
            public long Day;
            public int RefreshCount;
        }

        private readonly Dictionary<int, Arena> m_Arenas = new Dictionary<int, Arena>();

        private Arena ArenaOf(User user)
        {
            Arena arena;
            if (!m_Arenas.TryGetValue(user.ID, out arena))
            {
                arena = m_Arenas[user.ID] = new Arena();
            }
            if (arena.Day != Now() / SECONDS_PER_DAY)
            {
                arena.Day = Now() / SECONDS_PER_DAY;
                arena.RefreshCount = 0;
            }
            return arena;
        }

        /// <summary>
        /// Offers another user with heroes as the opponent, another than the one offered before. Replacing
        /// an offered opponent is a refresh: the day's first is free, each further one costs
        /// GSProperties "pvp new opponent cost" times the refreshes already made that day, in coins.
        /// </summary>
        private JObject PvpNewOpponent(User user, JObject message)
        {
            Arena arena = ArenaOf(user);
            List<User> candidates = m_Users.Values.Where(u => u.ID != user.ID && u.ID != arena.OpponentID && Dict(u.Data, "units").Count > 0).ToList();
            if (candidates.Count == 0)
            {
                return Error("no opponent");
            }
            JObject reply = Ok();
            if (arena.OpponentID != 0)
            {
                long cost = arena.RefreshCount * (long)Property("pvp new opponent cost");
                if (Currency(user, COINS) < cost)
                {
                    return Error("not enough coins");
                }
                AddTo(Dict(user.Data, "currency"), COINS, -cost);
                arena.RefreshCount++;
                reply["currency"] = Dict(user.Data, "currency").DeepClone();
            }
            return Offer(arena, candidates[m_Random.Next(candidates.Count)], reply);
        }

        /// <summary>
        /// The opponent the arena's versus screen opens with: the one still on offer, else a first one; never charged.
        /// </summary>
        private JObject PvpFindOpponent(User user, JObject message)
        {
            Arena arena = ArenaOf(user);
            User offered;
            if (arena.OpponentID != 0 && m_Users.TryGetValue(arena.OpponentID, out offered))
            {
                return Offer(arena, offered, Ok());
            }
            arena.OpponentID = 0;
            return PvpNewOpponent(user, message);
        }

        private JObject Offer(Arena arena, User opponent, JObject reply)
        {
            arena.OpponentID = opponent.ID;
            reply["oppData"] = new JArray(OpponentData(opponent));
            reply["refreshCount"] = arena.RefreshCount;
            return reply;
        }

        // An opponent as the arena shows it: the defending team (the strongest four heroes while none
        // is set) and their pets.
        private JObject OpponentData(User opponent)
        {
            JObject units = Dict(opponent.Data, "units");
            JArray set = opponent.Data["pvpDefenders"] as JArray;
            List<string> team = set != null && set.Count > 0 ? set.Select(id => (string)id).Where(id => units[id] != null).ToList()
                : units.Properties().OrderByDescending(p => (long)(p.Value["exp"] ?? 0)).Take(4).Select(p => p.Name).ToList();
            JObject data = new JObject();
            data["userID"] = opponent.ID;
            data["username"] = opponent.Data["username"];
            data["level"] = Level(opponent);
            data["numTrophies"] = opponent.Data["numTrophies"] ?? 0;
            JObject oppUnits = new JObject();
            for (int i = 0; i < team.Count; i++)
            {
                JObject unit = (JObject)units[team[i]].DeepClone();
                unit["unitID"] = int.Parse(team[i], CultureInfo.InvariantCulture);
                oppUnits[i.ToString(CultureInfo.InvariantCulture)] = unit;
            }
            data["units"] = oppUnits;
            data["avatarClassID"] = team.Count > 0 ? units[team[0]]["classID"] : 0;
            data["pets"] = new JArray(Dict(opponent.Data, "pets").Values().Where(p => team.Contains((string)p["unitID"])));
            return data;
        }

        // The team that defends the user in the arena: up to four owned heroes.
        private JObject PvpSetDefender(User user, JObject message)
        {
            JObject units = Dict(user.Data, "units");
            List<int> unitIDs = ((message["unitIDs"] as JArray) ?? new JArray()).Values<int>().ToList();
            if (unitIDs.Count == 0 || unitIDs.Count > 4 || unitIDs.Any(id => units[id.ToString(CultureInfo.InvariantCulture)] == null))
            {
                return Error("not a team of the user's heroes");
            }
            user.Data["pvpDefenders"] = new JArray(unitIDs);
            return Ok();
        }

        /// <summary>
        /// Starts a match against the opponent offered (an arena match gets a new pvpID, 0 when
        /// refused) or, in a tournament, against any other user with the user's own heroes; the
        /// reply carries the day's token steals by rarity.
        /// </summary>
        private JObject StartMatch(User user, JObject message, bool tournament)
        {
            Arena arena = ArenaOf(user);
            int opponentID;
            TryInt(message["opponentUserID"], out opponentID);
            JObject units = Dict(user.Data, "units");
            List<int> defenders = ((message["defenderIDs"] as JArray) ?? new JArray()).Values<int>().ToList();
            bool valid = tournament ? opponentID != user.ID && m_Users.ContainsKey(opponentID) && defenders.Count > 0 && defenders.All(id => units[id.ToString(CultureInfo.InvariantCulture)] != null)
                : opponentID != 0 && opponentID == arena.OpponentID;
            if (!valid)
            {
                JObject error = Error("no match against " + opponentID);
                error["errorCode"] = 1;
                error["pvpID"] = 0;
                return error;
            }
            JObject reply = Ok();
            if (!tournament)
            {
                arena.OpponentID = 0;
                reply["pvpID"] = m_NextObjectID++;
            }
            Steals steals;
            reply["stealTokenCounts"] = m_Steals.TryGetValue(user.ID, out steals) && steals.Day == Now() / SECONDS_PER_DAY ? JObject.FromObject(steals.Counts) : new JObject();
            return reply;
        }

        // The user's side quests; a quest whose time is up is complete.
        private JArray SideQuests(User user)
        {
            if (!(user.Data["sideQuests"] is JArray))
            {
                user.Data["sideQuests"] = new JArray();
            }
            JArray quests = (JArray)user.Data["sideQuests"];
            foreach (JObject quest in quests)
            {
                if ((long)quest["endTS"] <= Now())
                {
                    quest["complete"] = 1;
                }
            }
            return quests;
        }

        private JObject SideQuestReply(User user)
        {
            JObject reply = Ok();
            reply["userSideQuests"] = SideQuests(user).DeepClone();
            return reply;
        }

        /// <summary>
        /// Sends owned heroes that are not away on a running quest on the quest: at least one and
        /// at most its heroCount, and each requirement (a classID or an affinity) met by its own hero.
        /// </summary>
        private JObject SideQuestStart(User user, JObject message)
        {
            JObject row = m_Data.Row("SideQuest", "id", (string)message["sideQuestID"] ?? "");
            if (row == null)
            {
                return Error("no side quest " + message["sideQuestID"]);
            }
            JArray quests = SideQuests(user);
            HashSet<int> away = new HashSet<int>(quests.Where(q => (int)q["complete"] == 0).SelectMany(q => q["units"].Values<int>()));
            JObject units = Dict(user.Data, "units");
            List<JObject> team = new List<JObject>();
            List<int> unitIDs = new List<int>();
            foreach (JToken token in (message["unitIDs"] as JArray) ?? new JArray())
            {
                int unitID;
                if (!TryInt(token, out unitID) || !(units[unitID.ToString(CultureInfo.InvariantCulture)] is JObject) || unitIDs.Contains(unitID))
                {
                    return Error("no unit " + token);
                }
                if (away.Contains(unitID))
                {
                    return Error("unit " + unitID + " is away on a quest");
                }
                unitIDs.Add(unitID);
                team.Add(m_Data.Row("GSCharacter", "classID", (int)units[unitID.ToString(CultureInfo.InvariantCulture)]["classID"]));
            }
            if (team.Count == 0 || team.Count > (int)row["heroCount"])
            {
                return Error("a team of 1 to " + row["heroCount"] + " heroes is needed");
            }
            foreach (JObject req in (row["reqs"] as JArray) ?? new JArray())
            {
                string field = (string)req["type"] == "classID" ? "classID" : "affinity";
                JObject hero = team.FirstOrDefault(c => c != null && (string)c[field] == (string)req["value"]);
                if (hero == null)
                {
                    return Error("requirement not met: " + req["type"] + " " + req["value"]);
                }
                team.Remove(hero);
            }
            JObject quest = new JObject();
            quest["sideQuestID"] = int.Parse((string)row["id"], CultureInfo.InvariantCulture);
            quest["units"] = new JArray(unitIDs);
            quest["endTS"] = Now() + (long)row["duration"];
            quest["complete"] = 0;
            quest["collected"] = 0;
            quest["won"] = 0;
            quests.Add(quest);
            return SideQuestReply(user);
        }
    }
}
