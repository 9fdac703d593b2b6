// The game server stand-in's battle messages: battleStart records the battle a user fights and with
// which units, the four stealToken messages roll for the token of a hero the user's unit hits, and
// battleOver ends the battle, granting a won battle's key and experience; its reply carries the user's
// whole experience, the key (keysAdded) and the heroes that gained (units). Answered from the request,
// the user's state and the static tables (BattleDBItem, GSBattleEnemy, GSCharacter, GSProperties).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal partial class Accounts
    {
        private const float DEFAULT_STEAL_CHANCE = 0.5f;
        private const int DEFAULT_STEAL_LIMIT = 3;
        private const int STEAL_ERROR_LIMIT_REACHED = 1;
        private const int STEAL_ERROR_INVALID_RARITY = 2;

        // A user's battle in progress (from battleStart until battleOver).
        private class Battle
        {
            public int BattleID;
            public List<int> UnitIDs;
        }

        // A user's token steals of one UTC day, by the stolen token's rarity.
        private class Steals
        {
            public long Day;
            public Dictionary<int, int> Counts = new Dictionary<int, int>();
        }

        private readonly Dictionary<int, Battle> m_Battles = new Dictionary<int, Battle>();
        private readonly Dictionary<int, Steals> m_Steals = new Dictionary<int, Steals>();
        private readonly Random m_Random = new Random();

        private void AddBattleMessages()
        {
            m_UserMessages["battleStart"] = BattleStart;
            m_UserMessages["battleOver"] = BattleOver;
            m_UserMessages["stealTokenPVE"] = (user, message) => StealToken(user, EnemyCharacter(message));
            m_UserMessages["stealTokenDraftDungeon"] = (user, message) => StealToken(user, m_Data.Row("GSCharacter", "id", message["targetCharacterID"]));
            m_UserMessages["stealTokenPVP"] = (user, message) => StealToken(user, OpponentCharacter(message));
            m_UserMessages["stealTokenTournamentEvent"] = (user, message) => StealToken(user, OpponentCharacter(message));
        }

        private JObject BattleStart(User user, JObject message)
        {
            int battleID;
            if (!TryInt(message["battleID"], out battleID) || m_Data.Row("BattleDBItem", "id", battleID.ToString(CultureInfo.InvariantCulture)) == null)
            {
                return Error("no battle " + message["battleID"]);
            }
            List<int> unitIDs = new List<int>();
            foreach (JToken token in (message["unitIDs"] as JArray) ?? new JArray())
            {
                int unitID;
                if (!TryInt(token, out unitID) || Dict(user.Data, "units")[unitID.ToString(CultureInfo.InvariantCulture)] == null)
                {
                    return Error("no unit " + token);
                }
                unitIDs.Add(unitID);
            }
            m_Battles[user.ID] = new Battle { BattleID = battleID, UnitIDs = unitIDs };
            return Ok();
        }

        /// <summary>
        /// Ends the user's battle. A win counts in the stats, grants the battle's win key and its
        /// userExp to the account and to each unit that fought.
        /// </summary>
        private JObject BattleOver(User user, JObject message)
        {
            Battle battle;
            if (!m_Battles.TryGetValue(user.ID, out battle))
            {
                return Error("no battle started");
            }
            m_Battles.Remove(user.ID);
            JObject reply = Ok();
            reply["itemsAdded"] = new JArray();
            reply["curAdded"] = new JArray();
            if (!(bool)(message["won"] ?? false))
            {
                return reply;
            }
            JObject row = m_Data.Row("BattleDBItem", "id", battle.BattleID.ToString(CultureInfo.InvariantCulture));
            GiveKey(user, (int)row["winKey"]);
            long exp = (long)(row["userExp"] ?? 0);
            user.Data["exp"] = (long)(user.Data["exp"] ?? 0) + exp;
            JObject units = Dict(user.Data, "units");
            JObject changed = new JObject();
            foreach (int unitID in battle.UnitIDs)
            {
                JObject unit = (JObject)units[unitID.ToString(CultureInfo.InvariantCulture)];
                unit["exp"] = (long)(unit["exp"] ?? 0) + exp;
                changed[unitID.ToString(CultureInfo.InvariantCulture)] = unit.DeepClone();
            }
            reply["keysAdded"] = new JArray((int)row["winKey"]);
            reply["units"] = changed;
            user.Stats["battlesWon"] = (int)(user.Stats["battlesWon"] ?? 0) + 1;
            reply["exp"] = user.Data["exp"];
            reply["level"] = Level(user);
            return reply;
        }

        // The hero an enemy of the user's battle is (GSBattleEnemy row of battleEnemyID).
        private JObject EnemyCharacter(JObject message)
        {
            JObject enemy = m_Data.Row("GSBattleEnemy", "id", message["battleEnemyID"]);
            return enemy != null ? m_Data.Row("GSCharacter", "id", enemy["enemyID"]) : null;
        }

        // The hero a unit of the opponent is (the opponent's unit targetUnitID).
        private JObject OpponentCharacter(JObject message)
        {
            int opponentID;
            User opponent;
            if (!TryInt(message["opponentUserID"], out opponentID) || !m_Users.TryGetValue(opponentID, out opponent))
            {
                return null;
            }
            JObject unit = Dict(opponent.Data, "units")[(string)message["targetUnitID"] ?? ""] as JObject;
            return unit != null ? m_Data.Row("GSCharacter", "classID", unit["classID"]) : null;
        }

        /// <summary>
        /// One steal of the hero's token: a hero without a token can't be stolen from (invalid
        /// rarity); each rarity may be stolen "steal token daily limit" times a UTC day; a steal
        /// succeeds with the "steal token chance" and adds one token to the user's items. The reply
        /// always carries the day's counts.
        /// </summary>
        private JObject StealToken(User user, JObject character)
        {
            if (character == null)
            {
                return Error("no such enemy");
            }
            long today = Now() / SECONDS_PER_DAY;
            Steals steals;
            if (!m_Steals.TryGetValue(user.ID, out steals) || steals.Day != today)
            {
                steals = m_Steals[user.ID] = new Steals { Day = today };
            }
            int rarity = (int)(character["rarity"] ?? 0);
            int tokenItemID = (int)(character["tokenItemID"] ?? 0);
            int count;
            steals.Counts.TryGetValue(rarity, out count);

            JObject reply;
            if (tokenItemID <= 0)
            {
                reply = Error("invalid rarity");
                reply["errorCode"] = STEAL_ERROR_INVALID_RARITY;
            }
            else if (count >= Property("steal token daily limit", DEFAULT_STEAL_LIMIT))
            {
                reply = Error("steal limit reached");
                reply["errorCode"] = STEAL_ERROR_LIMIT_REACHED;
            }
            else
            {
                reply = Ok();
                bool stolen = m_Random.NextDouble() < Property("steal token chance", DEFAULT_STEAL_CHANCE);
                if (stolen)
                {
                    steals.Counts[rarity] = count + 1;
                    AddTo(Dict(user.Data, "items"), tokenItemID, 1);
                    JObject item = new JObject();
                    item["itemID"] = tokenItemID;
                    item["quantity"] = 1;
                    reply["itemsAdded"] = new JArray(item);
                }
                reply["stealTokenResult"] = stolen;
            }
            reply["stealTokenCounts"] = JObject.FromObject(steals.Counts);
            return reply;
        }

        private float Property(string id, float fallback)
        {
            JObject row = m_Data.Row("GSProperties", "id", id);
            float value;
            return row != null && float.TryParse((string)row["value"], NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }
    }
}
