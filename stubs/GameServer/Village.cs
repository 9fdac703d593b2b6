// The game server stand-in's village messages: the account level-up rewards (villageCraft with the
// source "userLevelUp"). A level's reward is the CraftingResult rows of its AccountLevelObj crafting id,
// given once (the level's key records it) and only when the account has reached that level.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal partial class Accounts
    {
        private const string USER_LEVEL_UP = "userLevelUp";

        private void AddVillageMessages()
        {
            Func<User, JObject, JObject> craft = m_UserMessages["villageCraft"];
            m_UserMessages["villageCraft"] = (user, message) => (string)message["source"] == USER_LEVEL_UP ? LevelUpReward(user, message) : craft(user, message);
        }

        private JObject LevelUpReward(User user, JObject message)
        {
            int craftingID;
            JObject level = TryInt(message["craftingID"], out craftingID) && craftingID != 0
                ? m_Data.Rows("AccountLevelObj").FirstOrDefault(row => (int)row["craftingID"] == craftingID) : null;
            if (level == null)
            {
                return Error("no level reward " + message["craftingID"]);
            }
            if (Level(user) < (int)level["level"])
            {
                return Error("level " + level["level"] + " not reached");
            }
            JObject keys = Dict(user.Data, "keys");
            if (keys[(string)level["keyID"]] != null)
            {
                return Error("level " + level["level"] + " already rewarded");
            }
            AddTo(keys, (int)level["keyID"], 1);
            JArray added = new JArray();
            foreach (JObject row in m_Data.Rows("CraftingResult").Where(row => (int)row["itemID"] == craftingID))
            {
                AddTo(Dict(user.Data, "items"), (int)row["resultItemID"], (int)row["minQuantity"]);
                added.Add(new JObject { { "itemID", row["resultItemID"] }, { "quantity", row["minQuantity"] } });
            }
            JObject reply = Ok();
            reply["itemsAdded"] = added;
            return reply;
        }
    }
}
