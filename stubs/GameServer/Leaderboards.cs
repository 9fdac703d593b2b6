// The game server stand-in's leaderboards: the event leaderboards (players and guilds ranked by their
// event points), the draft dungeon's week (players by battles won) and the season (world) leaderboard of the
// arena (players ranked by trophies), with the season reward that a ranked player claims once. Points and trophies are kept in memory: the sample
// guild's members start with some (SampleLeaderboards), an account starts with none.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal partial class Accounts
    {
        private class Standing
        {
            public int UserID;
            public string Name;
            public int Level;
            public int Points;
        }

        // Event points by event id, then by user id; trophies by user id; the users who claimed a season's reward.
        private readonly Dictionary<string, Dictionary<int, int>> m_EventPoints = new Dictionary<string, Dictionary<int, int>>();
        private readonly Dictionary<int, int> m_Trophies = new Dictionary<int, int>();
        // Draft dungeon battles won this week by user id.
        private readonly Dictionary<int, int> m_DungeonWins = new Dictionary<int, int>();
        private readonly Dictionary<int, HashSet<int>> m_SeasonClaims = new Dictionary<int, HashSet<int>>();
        // The players whose rankings an ended event (by its scheduleItemID) delivered.
        private readonly Dictionary<string, HashSet<int>> m_Deliveries = new Dictionary<string, HashSet<int>>();

        private void AddLeaderboardMessages()
        {
            SampleLeaderboards();
            m_UserMessages["GetLeaderboardRanking"] = GetLeaderboardRanking;
            m_UserMessages["getPlayerProfile"] = GetPlayerProfile;
            m_UserMessages["GetEventPointsForGuildUsers"] = GetEventPointsForGuildUsers;
            m_UserMessages["getBigBrawlRankings"] = GetBigBrawlRankings;
            m_UserMessages["claimBigBrawlRewards"] = ClaimBigBrawlRewards;
            m_UserMessages["pvpGetBrawl"] = GetBrawl;
            m_UserMessages["getDraftDungeonLeaderboard"] = GetDraftDungeonLeaderboard;
        }

        // The sample guild's members: points in every leaderboard event of the tables, and trophies.
        private void SampleLeaderboards()
        {
            foreach (JObject row in m_Data.Rows("GSLeaderboardEvent"))
            {
                m_EventPoints[(string)row["id"]] = new Dictionary<int, int> { { 2, 1500 }, { 3, 700 } };
            }
            m_Trophies[2] = 1200;
            m_Trophies[3] = 800;
            m_DungeonWins[2] = 12;
            m_DungeonWins[3] = 5;
        }

        // The sample guild's members and the accounts, each once, highest points first (ties by id).
        private List<Standing> Standings(System.Func<int, int> points)
        {
            List<Standing> all = m_Guild.Members.Where(member => !m_Users.ContainsKey((int)member["userID"]))
                .Select(member => new Standing { UserID = (int)member["userID"], Name = (string)member["username"], Level = (int)member["level"] }).ToList();
            all.AddRange(m_Users.Values.Select(user => new Standing { UserID = user.ID, Name = (string)user.Data["username"], Level = Level(user) }));
            all.ForEach(standing => standing.Points = points(standing.UserID));
            return all.OrderByDescending(standing => standing.Points).ThenBy(standing => standing.UserID).ToList();
        }

        private static int PointsOf(Dictionary<int, int> table, int id)
        {
            int points;
            return table != null && table.TryGetValue(id, out points) ? points : 0;
        }

        // Rank from 1; ranked only with points.
        private static JObject Ranking(int index, int points)
        {
            return new JObject { { "IsRanked", index >= 0 && points > 0 }, { "Collected", false }, { "Rank", index + 1 }, { "Points", points } };
        }

        // The event's player and guild rows and the player's and its guild's standing. An event linked to a leaderboard
        // (the same GSSchedule linkingId) is answered with that board's; its rankings count as collected once delivered.
        private JObject GetLeaderboardRanking(User user, JObject message)
        {
            Dictionary<int, int> points;
            string id = (string)message["scheduleItemID"] ?? "";
            JObject linked = m_Data.Rows("GSSchedule").FirstOrDefault(row => (string)row["scheduleItemID"] == id && (string)row["event_type"] != "LeaderboardEvent" && row["linkingId"] != null);
            JObject board = linked == null ? null : m_Data.Rows("GSSchedule").FirstOrDefault(row => (string)row["event_type"] == "LeaderboardEvent" && (string)row["linkingId"] == (string)linked["linkingId"]);
            if (!m_EventPoints.TryGetValue(board == null ? id : (string)board["scheduleItemID"], out points))
            {
                return Error("no leaderboard");
            }
            List<Standing> players = Standings(id => PointsOf(points, id)).Where(standing => standing.Points > 0 || standing.UserID == user.ID).ToList();
            JArray users = new JArray();
            for (int i = 0; i < players.Count; i++)
            {
                users.Add(UserRow(players[i], i, i + 1));
            }
            int guildPoints = m_Guild.Members.Sum(m => PointsOf(points, (int)m["userID"]));
            JObject reply = Ok();
            reply["users"] = users;
            reply["guilds"] = new JArray(new JObject
            {
                { "index", 0 }, { "guildID", m_Guild.Info["guildID"] }, { "name", m_Guild.Info["name"] }, { "flag", m_Guild.Info["flag"] },
                { "level", m_Guild.Info["currentTitanLvl"] }, { "points", guildPoints }, { "rank", 1 }, { "rankDelta", 0 },
            });
            int self = players.FindIndex(standing => standing.UserID == user.ID);
            reply["userRanking"] = Ranking(self, PointsOf(points, user.ID));
            reply["guildRanking"] = Ranking(InGuild(user) ? 0 : -1, guildPoints);
            if (board != null)
            {
                if (!m_Deliveries.ContainsKey(id))
                {
                    m_Deliveries[id] = new HashSet<int>();
                }
                bool delivered = !m_Deliveries[id].Add(user.ID);
                reply["userRanking"]["Collected"] = delivered;
                reply["guildRanking"]["Collected"] = delivered;
            }
            return reply;
        }

        // A player's profile, an account's or a sample guild member's: its name, level and guild, as a users row.
        private JObject GetPlayerProfile(User user, JObject message)
        {
            Standing player = Standings(id => 0).FirstOrDefault(standing => standing.UserID == ((int?)message["playerID"] ?? 0));
            if (player == null)
            {
                return Error("no such player");
            }
            GuildState guild = m_Users.ContainsKey(player.UserID) ? GuildOf(m_Users[player.UserID]) : m_Guild;
            JObject reply = Ok();
            reply["users"] = new JArray(new JObject
            {
                { "userID", player.UserID }, { "username", player.Name }, { "level", player.Level }, { "guildName", guild == null ? null : guild.Info["name"] },
            });
            return reply;
        }

        // The event points of a guild's members and of the guild.
        private JObject GetEventPointsForGuildUsers(User user, JObject message)
        {
            Dictionary<int, int> points;
            if (!m_EventPoints.TryGetValue((string)message["eventID"] ?? "", out points) || (int?)message["guildID"] != (int)m_Guild.Info["guildID"])
            {
                return Error("no leaderboard");
            }
            JObject reply = Ok();
            reply["users"] = new JArray(m_Guild.Members.Select(m => new JObject { { "userID", m["userID"] }, { "points", PointsOf(points, (int)m["userID"]) } }));
            reply["guilds"] = new JArray(new JObject { { "guildID", m_Guild.Info["guildID"] }, { "points", m_Guild.Members.Sum(m => PointsOf(points, (int)m["userID"])) } });
            return reply;
        }

        // The season board by trophies: the rows from start (count of them); with includeSelf also the
        // season and the player's standing in it.
        private JObject GetBigBrawlRankings(User user, JObject message)
        {
            int seasonID = (int?)message["seasonID"] ?? 0;
            int start = (int?)message["start"] ?? 0;
            int count = (int?)message["count"] ?? 0;
            List<Standing> players = Standings(id => PointsOf(m_Trophies, id));
            JArray rows = new JArray();
            for (int i = start; i < players.Count && i < start + count; i++)
            {
                bool member = m_Guild.Members.Any(m => (int)m["userID"] == players[i].UserID);
                rows.Add(new JObject
                {
                    { "user", new JObject
                    {
                        { "rank", i + 1 }, { "userID", players[i].UserID }, { "username", players[i].Name }, { "avatarId", 0 }, { "level", players[i].Level },
                        { "guildname", member ? m_Guild.Info["name"] : null }, { "guildFlag", member ? (int)m_Guild.Info["flag"] : -1 }, { "trophies", players[i].Points },
                    } },
                });
            }
            JObject reply = Ok();
            reply["leaderboardUsers"] = rows;
            if ((bool?)message["includeSelf"] ?? false)
            {
                JObject ranking = SeasonRanking(user, seasonID);
                reply["season"] = new JObject { { "ID", seasonID }, { "RankInfo", ranking } };
            }
            return reply;
        }

        // Every player is ranked on the season board by trophies.
        private JObject SeasonRanking(User user, int seasonID)
        {
            List<Standing> players = Standings(id => PointsOf(m_Trophies, id));
            int index = players.FindIndex(standing => standing.UserID == user.ID);
            HashSet<int> claims;
            return new JObject
            {
                { "IsRanked", true }, { "Collected", m_SeasonClaims.TryGetValue(seasonID, out claims) && claims.Contains(user.ID) },
                { "Rank", index + 1 }, { "Points", PointsOf(m_Trophies, user.ID) },
            };
        }

        // The brawl running this week: the players by trophies, to the week's end. A result the player has waiting
        // (an ended brawl's tier, rank, points and reward item) comes with it once, its item granted, beside the
        // player's standing in the latest season, whose reward claimBigBrawlRewards gives.
        private JObject GetBrawl(User user, JObject message)
        {
            const long week = 7 * 24 * 3600;
            JArray users = new JArray();
            foreach (JObject row in ((JArray)GetBigBrawlRankings(user, new JObject { { "count", int.MaxValue } })["leaderboardUsers"]).Cast<JObject>())
            {
                users.Add(row["user"]);
            }
            JObject reply = Ok();
            reply["brawl"] = new JObject { { "users", users }, { "endTS", (Now() / week + 1) * week } };
            JObject ended = user.Data["endedBrawl"] as JObject;
            if (ended != null)
            {
                user.Data.Remove("endedBrawl");
                int itemID = (int)ended["itemID"];
                AddTo(Dict(user.Data, "items"), itemID, 1);
                int seasonID = m_Data.Rows("GSBigTournamentWeekReward").Max(row => (int)row["seasonID"]);
                reply["rank_info"] = new JObject { { "IsRanked", true }, { "Collected", false }, { "Rank", ended["rank"] }, { "Points", ended["points"] } };
                reply["endedBrawl"] = new JObject { { "tier", ended["tier"] }, { "users", users } };
                reply["itemsAdded"] = new JArray(new JObject { { "itemID", itemID }, { "quantity", 1 } });
                reply["season"] = new JObject { { "ID", seasonID }, { "RankInfo", SeasonRanking(user, seasonID) } };
            }
            return reply;
        }

        // A player's row of a leaderboard, with the player's guild when the player is in the sample guild.
        private JObject UserRow(Standing standing, int index, int rank)
        {
            bool member = m_Guild.Members.Any(m => (int)m["userID"] == standing.UserID);
            return new JObject
            {
                { "index", index }, { "userID", standing.UserID }, { "username", standing.Name }, { "avatarID", 0 }, { "level", standing.Level },
                { "guildName", member ? m_Guild.Info["name"] : null }, { "guildFlagID", member ? (int)m_Guild.Info["flag"] : -1 },
                { "points", standing.Points }, { "rank", rank }, { "rankDelta", 0 },
            };
        }

        // The week's draft dungeon board: every player by battles won; one without wins is listed unranked (rank 0).
        private JObject GetDraftDungeonLeaderboard(User user, JObject message)
        {
            List<Standing> players = Standings(id => PointsOf(m_DungeonWins, id));
            JArray users = new JArray();
            for (int i = 0; i < players.Count; i++)
            {
                users.Add(UserRow(players[i], i, players[i].Points > 0 ? i + 1 : 0));
            }
            JObject reply = Ok();
            reply["users"] = users;
            return reply;
        }

        // The latest season of GSBigTournamentWeekReward: its reward for the player's rank, once.
        private JObject ClaimBigBrawlRewards(User user, JObject message)
        {
            List<JObject> rows = m_Data.Rows("GSBigTournamentWeekReward").ToList();
            if (rows.Count == 0)
            {
                return Error("no season");
            }
            int seasonID = rows.Max(row => (int)row["seasonID"]);
            JObject ranking = SeasonRanking(user, seasonID);
            int rank = (int)ranking["Rank"];
            JObject reward = rows.FirstOrDefault(row => (int)row["seasonID"] == seasonID && (int)row["startRank"] <= rank && (int)row["endRank"] >= rank);
            if ((bool)ranking["Collected"] || reward == null)
            {
                return Error("no reward");
            }
            if (!m_SeasonClaims.ContainsKey(seasonID))
            {
                m_SeasonClaims[seasonID] = new HashSet<int>();
            }
            m_SeasonClaims[seasonID].Add(user.ID);
            int itemID = (int)reward["itemID"];
            AddTo(Dict(user.Data, "items"), itemID, 1);
            JObject reply = Ok();
            reply["itemsAdded"] = new JArray(new JObject { { "itemID", itemID }, { "quantity", 1 } });
            return reply;
        }
    }
}
