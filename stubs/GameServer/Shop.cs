// The game server stand-in's shop messages: buyCoins and buyKitsuneChips pay crowns at the GSProperties
// rates, villageCraft pays a recipe's GSCraftingRequirement rows and grants the item of the crafting id
// (see GrantItem), doResetableAction restarts a ResetTime period that has run
// out (a new free-summon period grants the daily summon key). Replies carry what was added (curAdded,
// itemsAdded) and the balances that changed:
// "currency" (all of it), "stamina" or "quickLootStamina" (the new amount).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal partial class Accounts
    {
        private const int CROWNS = 1;
        private const int COINS = 2;
        private const int STAMINA_PVE = 1;
        private const int STAMINA_QUICKLOOT = 2;
        private const int REQUIREMENT_CURRENCY = 2;
        private const int ITEM_CATEGORY_CURRENCY = 3;
        private const int ITEM_CATEGORY_STAMINA = 6;
        private const int RESET_FREE_SUMMON = 1;
        private const int DAILY_SUMMON_KEY_ITEM = 210;

        private readonly Random m_ShopRandom = new Random();

        private void AddShopMessages()
        {
            m_UserMessages["buyCoins"] = (user, message) => BuyWithCrowns(user, message, "crowns per coin", (amount, reply) => Grant(user, COINS, amount, reply));
            m_UserMessages["buyKitsuneChips"] = (user, message) => BuyWithCrowns(user, message, "crowns per kitsune chip", (amount, reply) => reply["quickLootStamina"] = AddStamina(user, STAMINA_QUICKLOOT, amount));
            m_UserMessages["villageCraft"] = VillageCraft;
            m_UserMessages["doResetableAction"] = DoResetableAction;
        }

        private JObject BuyWithCrowns(User user, JObject message, string rateProperty, Action<int, JObject> grant)
        {
            int amount;
            if (!TryInt(message["amount"], out amount) || amount <= 0)
            {
                return Error("bad amount");
            }
            long cost = (long)Math.Ceiling(amount * Property(rateProperty));
            if (Currency(user, CROWNS) < cost)
            {
                return Error("not enough crowns");
            }
            AddTo(Dict(user.Data, "currency"), CROWNS, -cost);
            JObject reply = Ok();
            grant(amount, reply);
            reply["currency"] = Dict(user.Data, "currency").DeepClone();
            return reply;
        }

        private JObject VillageCraft(User user, JObject message)
        {
            int craftingID, quantity;
            if (!TryInt(message["craftingID"], out craftingID) || !TryInt(message["quantity"] ?? 1, out quantity) || quantity <= 0)
            {
                return Error("bad craftingID or quantity");
            }
            JObject item = m_Data.Row("GSItem", "ID", craftingID);
            if (item == null)
            {
                return Error("no recipe " + craftingID);
            }
            List<JObject> requirements = m_Data.Rows("GSCraftingRequirement").Where(row => (int)row["craftingID"] == craftingID).ToList();
            foreach (JObject row in requirements)
            {
                string kind = (int)row["craftingReqType"] == REQUIREMENT_CURRENCY ? "currency" : "items";
                if ((long)(Dict(user.Data, kind)[(string)row["reqKey"]] ?? 0) < (long)row["reqVal"] * quantity)
                {
                    return Error("cannot afford recipe " + craftingID);
                }
            }
            foreach (JObject row in requirements)
            {
                AddTo(Dict(user.Data, (int)row["craftingReqType"] == REQUIREMENT_CURRENCY ? "currency" : "items"), (int)row["reqKey"], -(long)row["reqVal"] * quantity);
            }
            JObject reply = Ok();
            GrantItem(user, craftingID, quantity, reply);
            reply["currency"] = Dict(user.Data, "currency").DeepClone();
            return reply;
        }

        private JObject DoResetableAction(User user, JObject message)
        {
            int resetType;
            JObject period = TryInt(message["resetType"], out resetType) ? m_Data.Row("ResetTime", "id", resetType.ToString(CultureInfo.InvariantCulture)) : null;
            if (period == null)
            {
                return Error("no reset type " + message["resetType"]);
            }
            JObject timers = Dict(user.Data, "resetTimers");
            string name = resetType.ToString(CultureInfo.InvariantCulture);
            long now = Now();
            JObject reply = Ok();
            if (now - (long)(timers[name] ?? 0) >= (long)period["sec"])
            {
                timers[name] = now;
                if (resetType == RESET_FREE_SUMMON)
                {
                    GrantItem(user, DAILY_SUMMON_KEY_ITEM, 1, reply);
                }
            }
            reply["resetTimers"] = new JArray(timers.Properties().Select(p => new JObject { { "ID", int.Parse(p.Name, CultureInfo.InvariantCulture) }, { "lastResetTS", p.Value } }));
            return reply;
        }

        private void Grant(User user, int currency, long amount, JObject reply)
        {
            AddTo(Dict(user.Data, "currency"), currency, amount);
            Added(reply, "curAdded").Add(new JObject { { "currencyType", currency }, { "amount", amount } });
        }

        /// <summary>
        /// Grants an item as its category says: energy refills energy (the sum of its GSItemAttributes
        /// val1), a currency item gives val1 of the currency in its first val2, an item with CraftingResult
        /// rows opens into them, any other is held.
        /// </summary>
        private void GrantItem(User user, int itemID, int quantity, JObject reply)
        {
            JObject item = m_Data.Row("GSItem", "ID", itemID);
            List<JObject> attributes = m_Data.Rows("GSItemAttributes").Where(row => (int)row["itemID"] == itemID).ToList();
            List<JObject> contents = m_Data.Rows("CraftingResult").Where(row => (int)row["itemID"] == itemID).ToList();
            int category = item != null ? (int)item["category"] : 0;
            if (category == ITEM_CATEGORY_STAMINA)
            {
                reply["stamina"] = AddStamina(user, STAMINA_PVE, attributes.Sum(row => (int)row["val1"]) * quantity);
            }
            else if (category == ITEM_CATEGORY_CURRENCY && attributes.Count > 0)
            {
                Grant(user, (int)attributes[0]["val2"], attributes.Sum(row => (long)row["val1"]) * quantity, reply);
            }
            else if (contents.Count > 0)
            {
                for (int i = 0; i < quantity; i++)
                {
                    foreach (JObject row in contents)
                    {
                        GrantItem(user, (int)row["resultItemID"], m_ShopRandom.Next((int)row["minQuantity"], (int)row["maxQuantity"] + 1), reply);
                    }
                }
            }
            else
            {
                AddTo(Dict(user.Data, "items"), itemID, quantity);
                Added(reply, "itemsAdded").Add(new JObject { { "itemID", itemID }, { "quantity", quantity } });
            }
        }

        private static JArray Added(JObject reply, string name)
        {
            if (!(reply[name] is JArray))
            {
                reply[name] = new JArray();
            }
            return (JArray)reply[name];
        }

        /// <summary>
        /// Adds to a stamina pool and returns its new amount. A pool is kept as the amount used below its
        /// maximum and when; it regains one point per interval since then.
        /// </summary>
        private float AddStamina(User user, int staminaID, int amount)
        {
            string prefix = staminaID == STAMINA_PVE ? "stamina" : "quick loot stamina";
            float max = Property(prefix + " max");
            float interval = Property(prefix + " seconds per point");
            JObject pool = Dict(Dict(user.Data, "stamina"), staminaID.ToString(CultureInfo.InvariantCulture));
            long now = Now();
            float regained = interval > 0 ? (now - (long)(pool["lastUsedTS"] ?? 0)) / interval : 0;
            float held = max - (int)(pool["used"] ?? 0);
            float current = Math.Max(held, Math.Min(max, held + regained)) + amount;
            pool["staminaID"] = staminaID;
            pool["used"] = (int)Math.Ceiling(max - current);
            pool["lastUsedTS"] = now;
            return max - (int)pool["used"];
        }

        private long Currency(User user, int currency)
        {
            return (long)(Dict(user.Data, "currency")[currency.ToString(CultureInfo.InvariantCulture)] ?? 0);
        }

        private float Property(string id)
        {
            JObject row = m_Data.Row("GSProperties", "id", id);
            return row != null ? float.Parse((string)row["value"], CultureInfo.InvariantCulture) : 0f;
        }
    }
}
