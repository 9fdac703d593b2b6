// The game server stand-in's store messages. buyIAP grants the GSIAP row's giveItemID (see GrantItem) for a product id of
// the GSIAPDataAndroid or GSIAPDataIOS rows, on a receipt of the billing stand-in's form
// {"Store":"StandIn","TransactionID":id,"Payload":productId} whose id and product match the message; a transaction is
// granted once (a second one is refused but may be confirmed: shouldConsumeIAP 1). storeClaimDailyStoreItem crafts the
// store item of a daily store event's item (villageCraft) once a UTC day while the event's schedule runs.
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal partial class Accounts
    {
        private void AddStoreMessages()
        {
            m_UserMessages["buyIAP"] = BuyIAP;
            m_UserMessages["storeClaimDailyStoreItem"] = StoreClaimDailyStoreItem;
        }

        private JObject BuyIAP(User user, JObject message)
        {
            string productID = (string)message["productID"];
            string transactionID = (string)message["transactionID"];
            JObject receipt;
            try
            {
                receipt = JObject.Parse((string)message["receipt"] ?? "");
            }
            catch (Newtonsoft.Json.JsonException)
            {
                receipt = null;
            }
            if (receipt == null || (string)receipt["Store"] != "StandIn" || string.IsNullOrEmpty(transactionID)
                || (string)receipt["TransactionID"] != transactionID || (string)receipt["Payload"] != productID)
            {
                return Error("invalid receipt");
            }
            JObject platform = m_Data.Row("GSIAPDataAndroid", "productID", productID) ?? m_Data.Row("GSIAPDataIOS", "productID", productID);
            JObject iap = platform != null ? m_Data.Row("GSIAP", "id", platform["id"]) : null;
            if (iap == null)
            {
                return Error("unknown product " + productID);
            }
            JObject reply;
            if (m_Users.Values.Any(u => u.Data["iapTransactions"]?[transactionID] != null))
            {
                reply = Error("transaction already granted");
            }
            else
            {
                Dict(user.Data, "iapTransactions")[transactionID] = productID;
                reply = Ok();
                GrantItem(user, (int)iap["giveItemID"], 1, reply);
                reply["currency"] = Dict(user.Data, "currency").DeepClone();
                reply["shouldDOIAPAnalytics"] = 1;
            }
            reply["shouldConsumeIAP"] = 1;
            return reply;
        }

        private JObject StoreClaimDailyStoreItem(User user, JObject message)
        {
            string itemID = (string)message["storeEventItemID"];
            JObject eventItem = m_Data.Row("GSStoreEventItem", "id", itemID);
            JObject storeEvent = eventItem != null ? m_Data.Row("GSStoreEvent", "id", eventItem["storeEventID"]) : null;
            JObject schedule = m_Data.Row("GSSchedule", "id", (string)message["scheduleID"]);
            DateTime now = DateTime.UtcNow;
            if (storeEvent == null || (int)(storeEvent["daily"] ?? 0) <= 0 || schedule == null || (string)schedule["scheduleItemID"] != (string)storeEvent["id"]
                || now < (DateTime)schedule["start"] || now >= (DateTime)schedule["end"])
            {
                return Error("no daily store item " + itemID + " running");
            }
            JObject storeItem = m_Data.Row("GSStoreItems", "id", ((int)eventItem["storeItemID"]).ToString(CultureInfo.InvariantCulture));
            JObject claims = Dict(user.Data, "dailyStoreClaims");
            long today = Now() / SECONDS_PER_DAY;
            if (storeItem == null || (long)(claims[itemID] ?? -1) == today)
            {
                return Error("daily store item " + itemID + " already claimed today");
            }
            JObject reply = VillageCraft(user, new JObject { { "craftingID", storeItem["craftingID"] } });
            if ((bool)reply["success"])
            {
                claims[itemID] = today;
            }
            return reply;
        }
    }
}
