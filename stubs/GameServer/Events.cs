// The game server stand-in's event messages: tieredGachaPick takes the card at a place of a tiered gacha
// (card-pick event). The cards are dealt as the game deals them: one card per unit of each GSTieredGachaItems
// row's quantity, shuffled by a System.Random seeded with the user id plus the rounds completed. A pick pays the
// card's item_required_quantity of item_required_id, grants one of its item_id and records the place in the
// user's tiered_gacahs progress; when every card is taken the round completes and the places clear.
// The dice event's messages: eventRollHeroDie spends a die (a GSDiceEventItem of a DiceEvent in its main phase) and
// rolls one of the user's heroes not already in the team into a slot; eventClearRolledHeroSlot and
// eventClearRolledHeroes clear the rolled heroes the user holds in the slots.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal partial class Accounts
    {
        private void AddEventMessages()
        {
            m_UserMessages["tieredGachaPick"] = TieredGachaPick;
            m_UserMessages["eventRollHeroDie"] = EventRollHeroDie;
            m_UserMessages["eventClearRolledHeroSlot"] = (user, message) => { Dict(user.Data, "rolledHeroes").Remove((string)message["slot"] ?? ""); return Ok(); };
            m_UserMessages["eventClearRolledHeroes"] = (user, message) => { user.Data["rolledHeroes"] = new JObject(); return Ok(); };
        }

        private JObject EventRollHeroDie(User user, JObject message)
        {
            int dieItemID;
            int slot;
            DateTime now = DateTime.UtcNow;
            JObject die = TryInt(message["dieItemID"], out dieItemID) ? m_Data.Rows("GSDiceEventItem").FirstOrDefault(r => (int)r["itemID"] == dieItemID) : null;
            JObject schedule = die != null ? m_Data.Rows("GSSchedule").FirstOrDefault(r => (string)r["scheduleItemID"] == (string)die["diceEventID"]
                && (bool)(r["enabled"] ?? false) && now >= (DateTime)r["start"] && now < (DateTime)r["end"]) : null;
            if (schedule == null || !TryInt(message["slot"], out slot) || slot < 0 || slot > 3)
            {
                return Error("no die of a running dice event");
            }
            JObject items = Dict(user.Data, "items");
            if ((long)(items[dieItemID.ToString()] ?? 0) < 1)
            {
                return Error("not enough dice");
            }
            List<int> team = ((message["currentHeroIDs"] as JArray) ?? new JArray()).Values<int>().ToList();
            List<string> heroes = Dict(user.Data, "units").Properties().Select(p => p.Name).Where(id => !team.Contains(int.Parse(id))).ToList();
            if (heroes.Count == 0)
            {
                return Error("no hero to roll");
            }
            AddTo(items, dieItemID, -1);
            string rolled = heroes[m_Random.Next(heroes.Count)];
            Dict(user.Data, "rolledHeroes")[slot.ToString()] = int.Parse(rolled);
            JObject reply = Ok();
            reply["unitID"] = int.Parse(rolled);
            return reply;
        }

        private JObject TieredGachaPick(User user, JObject message)
        {
            string eventID = (string)message["eventID"];
            JObject progress = Dict(Dict(user.Data, "tiered_gacahs"), eventID);
            int completed = (int)(progress["num_completed"] ?? 0);
            JArray positions = progress["positions"] as JArray ?? new JArray();
            List<JObject> cards = DealCards(eventID, user.ID + completed);
            int position;
            if (!TryInt(message["position"], out position) || position < 0 || position >= cards.Count)
            {
                return Error("no such card");
            }
            if (positions.Any(p => (int)p == position))
            {
                return Error("card already taken");
            }
            JObject card = cards[position];
            int costItem = (int)card["item_required_id"];
            int cost = (int)card["item_required_quantity"];
            JObject items = Dict(user.Data, "items");
            if ((long)(items[costItem.ToString()] ?? 0) < cost)
            {
                return Error("not enough items");
            }
            JObject reply = Ok();
            AddTo(items, costItem, -cost);
            GrantItem(user, (int)card["item_id"], 1, reply);
            positions.Add(position);
            if (positions.Count >= cards.Count)
            {
                completed++;
                positions = new JArray();
            }
            progress["num_completed"] = completed;
            progress["positions"] = positions;
            reply["tieredGacha"] = progress.DeepClone();
            return reply;
        }

        // The event's cards in the order the game lays them out (Menu_TieredGacha.Init): each card in turn moves
        // to the place the seeded generator names.
        private List<JObject> DealCards(string eventID, int seed)
        {
            List<JObject> cards = new List<JObject>();
            foreach (JObject row in m_Data.Rows("GSTieredGachaItems").Where(r => (string)r["event_id"] == eventID))
            {
                for (int i = 0; i < (int)row["quantity"]; i++)
                {
                    cards.Add(row);
                }
            }
            List<int> order = Enumerable.Range(0, cards.Count).ToList();
            Random rng = new Random(seed);
            for (int i = 0; i < cards.Count; i++)
            {
                int place = rng.Next() % cards.Count;
                order.Remove(i);
                order.Insert(Math.Min(place, order.Count), i);
            }
            return order.Select(i => cards[i]).ToList();
        }
    }
}
