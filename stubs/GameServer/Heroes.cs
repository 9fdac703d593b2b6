// The game server stand-in's hero messages: rankUpUnit pays a unit's GSCharacterRankUp cost (tokens of the
// hero and coins) and raises its rank; summonHero gives the user the hero of a class, or its pieces (tokens)
// when the user already owns one. Replies carry what changed: "currency" (all of it), unitID and unitsAdded
// for a new unit, itemsAdded for pieces.
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal partial class Accounts
    {
        private void AddHeroMessages()
        {
            m_UserMessages["rankUpUnit"] = RankUpUnit;
            m_UserMessages["summonHero"] = SummonHero;
        }

        private JObject RankUpUnit(User user, JObject message)
        {
            JObject unit = Dict(user.Data, "units")[(string)message["unitID"] ?? ""] as JObject;
            JObject hero = unit == null ? null : m_Data.Row("GSCharacter", "classID", unit["classID"]);
            if (hero == null)
            {
                return Error("no unit");
            }
            int rank = (int)unit["rank"];
            // A row naming the hero wins over the general row of its rarity and rank.
            JObject[] rows = m_Data.Rows("GSCharacterRankUp").Where(row => (int)row["rarity"] == (int)hero["rarity"] && (int)row["rank"] == rank).ToArray();
            JObject cost = rows.FirstOrDefault(row => (string)row["characterID"] == (string)hero["id"]) ?? rows.FirstOrDefault(row => string.IsNullOrEmpty((string)row["characterID"]));
            JObject items = Dict(user.Data, "items");
            string token = ((int)hero["tokenItemID"]).ToString(CultureInfo.InvariantCulture);
            if (cost == null || rank >= (int)hero["maxRank"])
            {
                return Error("cannot rank up");
            }
            if ((long)(items[token] ?? 0) < (int)cost["tokenQuantity"] || Currency(user, COINS) < (int)cost["coinCost"])
            {
                return Error("not enough tokens or coins");
            }
            AddTo(items, (int)hero["tokenItemID"], -(int)cost["tokenQuantity"]);
            AddTo(Dict(user.Data, "currency"), COINS, -(int)cost["coinCost"]);
            unit["rank"] = rank + 1;
            JObject reply = Ok();
            reply["unitID"] = message["unitID"];
            reply["currency"] = Dict(user.Data, "currency").DeepClone();
            return reply;
        }

        private JObject SummonHero(User user, JObject message)
        {
            int pieces;
            JObject hero = m_Data.Row("GSCharacter", "classID", message["classID"]);
            if (hero == null || (int)hero["tokenItemID"] <= 0 || !TryInt(message["pieces"], out pieces) || pieces < 0)
            {
                return Error("cannot summon");
            }
            JObject units = Dict(user.Data, "units");
            JObject reply = Ok();
            if (units.Properties().Any(unit => (int)unit.Value["classID"] == (int)hero["classID"]))
            {
                GrantItem(user, (int)hero["tokenItemID"], pieces, reply);
                return reply;
            }
            JObject added = new JObject { { "classID", hero["classID"] }, { "exp", 0 }, { "rank", 1 }, { "unitKeys", new JObject() } };
            int unitID = m_NextObjectID++;
            units[unitID.ToString(CultureInfo.InvariantCulture)] = added;
            reply["unitID"] = unitID;
            reply["unitsAdded"] = new JArray(added.DeepClone());
            return reply;
        }
    }
}
