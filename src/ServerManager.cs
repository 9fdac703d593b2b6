/*
 * Turns each game request into a JSON message, posts it to the server, and applies the reply to
 * the signed-in user before the caller sees it. Each SendMSG_ method packs its arguments into
 * named fields with Fields. SendMSG then adds the command and the stored credentials through
 * BuildMessage and sends the text through SendWWWMessage, whose coroutine posts it to
 * Settings.serverAddress. When the reply arrives, ParseResponse reads it with BoolConverter and
 * enum-name support. ApplyBalances, then ApplyProgress, update the user, and only then does the
 * caller's callback run. A failed request, or one with no address, reaches the callback as a null
 * response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using ServerObjects;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Builds the game's messages to the server and hands their replies back. Every message is a JSON
/// object whose "cmd" names it; messages sent for the signed-in user also carry its userID, password
/// and session. SendWWWMessage posts the text to Settings.serverAddress and calls back with the reply
/// text, or null when the request failed.
/// </summary>
public class ServerManager : Singleton<ServerManager>
{
    /// <summary>
    /// Reads booleans that the server writes as true/false, 0/1 or their string forms.
    /// </summary>
    public class BoolConverter : JsonConverter
    {
        /// <summary>
        /// Covers both bool and bool?, so fields of either type in ServerObj_Response are read
        /// through ReadJson.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(bool) || objectType == typeof(bool?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                // A JSON null gives null only for bool?; a plain bool cannot hold null, so it
                // becomes false.
                return objectType == typeof(bool?) ? null : (object)false;
            }
            if (reader.TokenType == JsonToken.Boolean)
            {
                return (bool)reader.Value;
            }
            if (reader.TokenType == JsonToken.Integer || reader.TokenType == JsonToken.Float)
            {
                // Any nonzero number counts as true: 0 and 0.0 give false, while 1 or 2.5 give
                // true.
                return Convert.ToDouble(reader.Value) != 0;
            }
            // Strings and any other token are trimmed and must equal "1" or "true" in any letter
            // case. So " TRUE " gives true, while "yes", "0" or a missing value give false.
            string text = reader.Value != null ? reader.Value.ToString().Trim() : string.Empty;
            return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writing always emits a plain JSON true or false, never the numeric or string forms
            // that ReadJson accepts.
            writer.WriteValue((bool)value);
        }
    }

    /// <summary>
    /// Private, so the only code that changes it is SendWWWMessage, which raises it, and ClearData,
    /// which resets it.
    /// </summary>
    private int m_MessagesSent;

    /// <summary>
    /// Forgets per-session state when the game restarts.
    /// </summary>
    public void ClearData()
    {
        m_MessagesSent = 0;
    }

    /// <summary>
    /// Sends one message. type is the body's format ("json"), tag names the request in logs. The
    /// callback gets the reply text, or null when the request failed.
    /// </summary>
    public void SendWWWMessage(string type, string json, string tag, Action<string> callback)
    {
        m_MessagesSent++;
        // The send runs as a coroutine on this object. The call returns at once and the callback
        // fires on a later frame.
        StartCoroutine(Send(json, tag, callback));
    }

    private IEnumerator Send(string json, string tag, Action<string> callback)
    {
        string reply = null;
        // With no address nothing is posted. The single yield still defers the null callback by a
        // frame, so callers are always answered asynchronously.
        if (string.IsNullOrEmpty(Settings.serverAddress))
        {
            Debug.LogError("ServerManager." + tag + ": no server address");
            yield return null;
        }
        else
        {
            UnityWebRequest request = UnityWebRequest.Post(Settings.serverAddress, json);
            yield return request.SendWebRequest();
            // Only a Success result yields reply text. Connection, protocol (HTTP error status)
            // and data-processing errors leave reply null.
            if (request.result == UnityWebRequest.Result.Success)
            {
                reply = request.downloadHandler.text;
            }
            else
            {
                Debug.LogError("ServerManager." + tag + " failed: " + request.error);
            }
            // Disposing releases the request's native resources. The reply text has already been
            // copied out, and the callback runs afterwards.
            request.Dispose();
        }
        // Reached on every path, so the callback always runs once per send, with null on any
        // failure.
        if (callback != null)
        {
            callback(reply);
        }
    }

    /// <summary>
    /// Builds the JSON of a message for the signed-in user: its fields plus cmd, userID, pass and
    /// sessionID.
    /// </summary>
    public static string BuildMessage(string cmd, Dictionary<string, object> fields)
    {
        // The credentials are read fresh from BlitzPlayerPrefs on each call. The defaults passed
        // are 0 for userID and null for pass and sessionID.
        Dictionary<string, object> message = new Dictionary<string, object>();
        message.Add("cmd", cmd);
        message.Add("userID", BlitzPlayerPrefs.GetInt("userID", 0));
        message.Add("pass", BlitzPlayerPrefs.GetString("userPass", null));
        message.Add("sessionID", BlitzPlayerPrefs.GetString("sessionID", null));
        if (fields != null)
        {
            foreach (KeyValuePair<string, object> field in fields)
            {
                // The indexer is used, not Add, so a field named cmd, userID, pass or sessionID
                // replaces the built-in value instead of throwing.
                message[field.Key] = field.Value;
            }
        }
        // A null pass or sessionID still appears as JSON null, because the default serializer
        // settings keep null values.
        return JsonConvert.SerializeObject(message);
    }

    /// <summary>
    /// Reads a reply into a ServerObj_Response. Null text gives null.
    /// </summary>
    public static ServerObj_Response ParseResponse(string text)
    {
        if (text == null)
        {
            return null;
        }
        JsonSerializerSettings settings = new JsonSerializerSettings();
        // Nulls in the reply are skipped, so fields keep their initializers: stamina and exp stay
        // -1 instead of being set from null.
        settings.NullValueHandling = NullValueHandling.Ignore;
        settings.Converters.Add(new BoolConverter());
        // Lets enum fields arrive as their names as well as their numbers.
        settings.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter());
        // Text that is not valid JSON makes this call throw rather than return null.
        return JsonConvert.DeserializeObject<ServerObj_Response>(text, settings);
    }

    private void SendMSG(string cmd, Dictionary<string, object> fields, Action<ServerObj_Response> callback)
    {
        // The command name doubles as the log tag and as the source passed to ApplyBalances.
        SendWWWMessage("json", BuildMessage(cmd, fields), cmd, (string text) =>
        {
            ServerObj_Response response = ParseResponse(text);
            // Balances come before progress, and both come before the callback, so callers read an
            // already updated user. A null response skips both updates and still reaches the
            // callback.
            ApplyBalances(response, cmd);
            ApplyProgress(response);
            if (callback != null)
            {
                callback(response);
            }
        });
    }

    /// <summary>
    /// A successful reply that carries balances (the whole currency, added items and new item counts,
    /// the new stamina amounts) updates the signed-in user before the caller reads it.
    /// </summary>
    private static void ApplyBalances(ServerObj_Response response, string source)
    {
        // Needs a parsed, successful reply and a signed-in user; otherwise nothing is changed.
        if (response == null || !response.success || BlitzHelper.currentUser == null)
        {
            return;
        }
        if (response.currency != null)
        {
            CurrencyManager.updateCurrency(response.currency, source);
        }
        // Called whenever the reply is successful, so AddItems receives itemsAdded as parsed,
        // which is null when the reply has none.
        BlitzHelper.currentUser.AddItems(response.itemsAdded);
        if (response.items != null)
        {
            foreach (KeyValuePair<int, int> item in response.items)
            {
                // Counts are set, not added: an entry of 12 → 3 leaves item 12 at 3, whatever it
                // held before.
                BlitzHelper.currentUser.items[item.Key] = item.Value;
            }
        }
        // The -1 default marks an absent value, so a real stamina of 0 is still applied.
        if (response.stamina >= 0f)
        {
            Singleton<StaminaManager>.Instance.SetStamina(response.stamina);
        }
        if (response.quickLootStamina >= 0f)
        {
            Singleton<QuickLootStaminaManager>.Instance.SetQuickLootStamina(response.quickLootStamina);
            // The village screen is told only when it exists; elsewhere only the stamina manager
            // is updated.
            if (VillageManager.Instance != null && VillageManager.Instance.m_villageMain != null)
            {
                VillageManager.Instance.m_villageMain.QuicklootStaminaUpdated(response.quickLootStamina, source);
            }
        }
    }

    /// <summary>
    /// A successful reply that carries progress (the whole experience, keys added, heroes changed, as
    /// battleOver's does) updates the signed-in user; the server holds the keys it confirms.
    /// </summary>
    private static void ApplyProgress(ServerObj_Response response)
    {
        LocalUser user = BlitzHelper.currentUser;
        if (response == null || !response.success || user == null)
        {
            return;
        }
        // exp is the server's total, so AddExp receives the difference. A user at 900 with a reply
        // of 1000 gains 100, and a lower total gives a negative amount.
        if (response.exp >= 0)
        {
            LevelManager.AddExp((int)(response.exp - user.exp));
        }
        if (response.keysAdded != null)
        {
            foreach (int key in response.keysAdded)
            {
                // Each confirmed key is marked with 1; keys that are already present are simply
                // set again.
                user.keys[key] = 1;
            }
        }
        if (response.units != null)
        {
            foreach (KeyValuePair<int, Unit> unit in response.units)
            {
                // Each listed hero is rebuilt from the server's class id, exp, rank and unit keys.
                // It replaces the local entry under that unit id, or adds a new one.
                user.units[unit.Key] = Character.FromCharacter(GSCharacter.ByClassID(unit.Value.classID), unit.Value.exp, unit.Value.rank, unit.Key, unit.Value.unitKeys);
            }
        }
    }

    public static Dictionary<string, object> Fields(params object[] namesAndValues)
    {
        Dictionary<string, object> fields = new Dictionary<string, object>();
        // Reads the arguments as name, value pairs. The bound drops an unpaired trailing argument,
        // so Fields("a", 1, "b") gives only a → 1. Names must be strings, a repeated name makes
        // Add throw, and Fields() gives an empty dictionary.
        for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
        {
            fields.Add((string)namesAndValues[i], namesAndValues[i + 1]);
        }
        return fields;
    }

    // Account

    public void SendMSG_checkLinkedAccounts(string platform, string platformID, Action<ServerObj_Response> callback)
    {
        SendMSG("checkLinkedAccounts", Fields("platform", platform, "platformID", platformID), callback);
    }

    public void SendMSG_removeSocialLink(string platform, string platformID, int linkedUserID, string linkedPassword, Action<ServerObj_Response> callback)
    {
        // Sent as linkedPass, because a field named pass would replace the sender's own password
        // set by BuildMessage.
        SendMSG("removeSocialLink", Fields("platform", platform, "platformID", platformID, "linkedUserID", linkedUserID, "linkedPass", linkedPassword), callback);
    }

    public void SendMSG_LinkFB(string fbUserID, Action<ServerObj_Response> callback)
    {
        SendMSG("LinkFB", Fields("fbUserID", fbUserID), callback);
    }

    public void SendMSG_OverrideFB(string fbUserID, Action<ServerObj_Response> callback)
    {
        SendMSG("OverrideFB", Fields("fbUserID", fbUserID), callback);
    }

    public void SendMSG_feedback(string text, string platform, string model, string operatingSystem, Action<ServerObj_Response> callback)
    {
        SendMSG("feedback", Fields("text", text, "platform", platform, "model", model, "os", operatingSystem), callback);
    }

    // Progress

    public void SendMSG_giveUserExp(long exp)
    {
        // With no callback the reply is still applied through ApplyBalances and ApplyProgress;
        // nothing else reads it.
        SendMSG("giveUserExp", Fields("exp", exp), null);
    }

    public void SendMSG_addKey(int key, bool silent)
    {
        // Like the other callback-less senders, the reply's balances and progress still update the
        // user.
        SendMSG("addKey", Fields("key", key, "silent", silent), null);
    }

    public void SendMSG_addKeys(int[] keys, bool silent)
    {
        SendMSG("addKeys", Fields("keys", keys, "silent", silent), null);
    }

    public void SendMSG_doResetableAction(ResetTimerManager.ResetType resetType, Action<ServerObj_Response> callback)
    {
        // The enum goes out as its number.
        SendMSG("doResetableAction", Fields("resetType", (int)resetType), callback);
    }

    public void SendMSG_getDailyReward(bool claim)
    {
        // The reply goes to menu_DailyRewards.SetDailyRewardsResponse, after balances and progress
        // have been applied.
        SendMSG("getDailyReward", Fields("claim", claim), menu_DailyRewards.SetDailyRewardsResponse);
    }

    public void SendMSG_battleStart(int battleID, List<int> unitIDs, Action<ServerObj_Response> callback)
    {
        // The list is serialized as a JSON array of unit ids.
        SendMSG("battleStart", Fields("battleID", battleID, "unitIDs", unitIDs), callback);
    }

    public void SendMSG_battleOver(bool won, FriendshipObj[] friendships, object battleData, object enemyData, int wave, Action<ServerObj_Response> callback)
    {
        // battleData and enemyData are serialized as whatever objects the caller passes.
        SendMSG("battleOver", Fields("won", won, "friendships", friendships, "battleData", battleData, "enemyData", enemyData, "wave", wave), callback);
    }

    // Heroes

    public void SendMSG_rankUpUnit(int unitID, Action<ServerObj_Response> callback)
    {
        SendMSG("rankUpUnit", Fields("unitID", unitID), callback);
    }

    public void SendMSG_summonHero(int classID, int pieces, string source, Action<ServerObj_Response> callback)
    {
        SendMSG("summonHero", Fields("classID", classID, "pieces", pieces, "source", source), callback);
    }

    // Shop and crafting

    public void SendMSG_villageCraft(int craftingID, string source, int craftCount, Action<ServerObj_Response> callback, int quantity = 1)
    {
        // quantity defaults to 1 and is sent next to craftCount.
        SendMSG("villageCraft", Fields("craftingID", craftingID, "source", source, "craftCount", craftCount, "quantity", quantity), callback);
    }

    public void SendMSG_buyIAP(string productID, string receipt, string transactionID, Action<ServerObj_Response> callback)
    {
        SendMSG("buyIAP", Fields("productID", productID, "receipt", receipt, "transactionID", transactionID), callback);
    }

    public void SendMSG_storeClaimDailyStoreItem(string storeEventItemID, string scheduleID, Action<ServerObj_Response> callback)
    {
        SendMSG("storeClaimDailyStoreItem", Fields("storeEventItemID", storeEventItemID, "scheduleID", scheduleID), callback);
    }

    public void SendMSG_buyCoins(int amount, Action<ServerObj_Response> callback)
    {
        SendMSG("buyCoins", Fields("amount", amount), callback);
    }

    public void SendMSG_buyKitsuneChips(int amount, Action<ServerObj_Response> callback)
    {
        SendMSG("buyKitsuneChips", Fields("amount", amount), callback);
    }

    // Events

    public void SendMSG_eventClearRolledHeroes(Action<ServerObj_Response> callback)
    {
        // With no fields, only the command and the credentials are sent.
        SendMSG("eventClearRolledHeroes", Fields(), callback);
    }

    public void SendMSG_eventClearRolledHeroSlot(int slot, Action<ServerObj_Response> callback)
    {
        SendMSG("eventClearRolledHeroSlot", Fields("slot", slot), callback);
    }

    public void SendMSG_eventRollHeroDie(int dieItemID, int slot, int[] currentHeroIDs, Action<ServerObj_Response> callback)
    {
        SendMSG("eventRollHeroDie", Fields("dieItemID", dieItemID, "slot", slot, "currentHeroIDs", currentHeroIDs), callback);
    }

    public void SendMSG_tieredGachaPick(string eventID, int position, Action<ServerObj_Response> callback)
    {
        SendMSG("tieredGachaPick", Fields("eventID", eventID, "position", position), callback);
    }

    public void SendMSG_getPlayerProfile(int userID, Action<ServerObj_Response> callback)
    {
        // Sent as playerID, because a field named userID would replace the sender's own id set by
        // BuildMessage.
        SendMSG("getPlayerProfile", Fields("playerID", userID), callback);
    }

    public void SendMSG_GetLeaderboardRanking(string scheduleItemID, Action<ServerObj_Response> callback)
    {
        SendMSG("GetLeaderboardRanking", Fields("scheduleItemID", scheduleItemID), callback);
    }

    public void SendMSG_getDraftDungeonLeaderboard(Action<ServerObj_Response> callback)
    {
        SendMSG("getDraftDungeonLeaderboard", Fields(), callback);
    }

    public void SendMSG_GetEventPointsForGuildUsers(string eventID, int guildID, Action<ServerObj_Response> callback)
    {
        SendMSG("GetEventPointsForGuildUsers", Fields("eventID", eventID, "guildID", guildID), callback);
    }

    // PvP and brawl

    public void SendMSG_pvpSetPVPDefender(List<int> unitIDs, List<int> powers)
    {
        // No callback, so only the shared balance and progress updates act on the reply.
        SendMSG("pvpSetPVPDefender", Fields("unitIDs", unitIDs, "powers", powers), null);
    }

    public void SendMSG_pvpStartMatch(int opponentUserID, Action<ServerObj_Response> callback)
    {
        SendMSG("pvpStartMatch", Fields("opponentUserID", opponentUserID), callback);
    }

    public void SendMSG_tournamentStartMatch(int opponentUserID, List<int> defenderIDs, Action<ServerObj_Response> callback)
    {
        SendMSG("tournamentStartMatch", Fields("opponentUserID", opponentUserID, "defenderIDs", defenderIDs), callback);
    }

    public void SendMSG_pvpGetBrawl(Action<ServerObj_Response> callback)
    {
        SendMSG("pvpGetBrawl", Fields(), callback);
    }

    public void SendMSG_pvpNewOpponent(Action<ServerObj_Response> callback)
    {
        SendMSG("pvpNewOpponent", Fields(), callback);
    }

    public void SendMSG_pvpFindOpponent(Action<ServerObj_Response> callback)
    {
        SendMSG("pvpFindOpponent", Fields(), callback);
    }

    // Side quests

    public void SendMSG_sideQuestGetQuests(Action<ServerObj_Response> callback)
    {
        SendMSG("sideQuestGetQuests", Fields(), callback);
    }

    public void SendMSG_sideQuestStart(int sideQuestID, List<int> unitIDs, Action<ServerObj_Response> callback)
    {
        SendMSG("sideQuestStart", Fields("sideQuestID", sideQuestID, "unitIDs", unitIDs), callback);
    }

    public void SendMSG_getBigBrawlRankings(int seasonID, int start, int count, Action<ServerObj_Response> callback, bool includeSelf)
    {
        // includeSelf follows the callback in the parameter list but is sent like the other
        // fields.
        SendMSG("getBigBrawlRankings", Fields("seasonID", seasonID, "start", start, "count", count, "includeSelf", includeSelf), callback);
    }

    public void SendMSG_claimBigBrawlRewards(Action<ServerObj_Response> callback)
    {
        SendMSG("claimBigBrawlRewards", Fields(), callback);
    }

    // Steal token

    public void SendMSG_stealTokenDraftDungeon(int casterUnitID, string targetCharacterID, Action<ServerObj_Response> callback)
    {
        SendMSG("stealTokenDraftDungeon", Fields("casterUnitID", casterUnitID, "targetCharacterID", targetCharacterID), callback);
    }

    public void SendMSG_stealTokenTournamentEvent(int opponentUserID, int casterUnitID, int targetUnitID, Action<ServerObj_Response> callback)
    {
        SendMSG("stealTokenTournamentEvent", Fields("opponentUserID", opponentUserID, "casterUnitID", casterUnitID, "targetUnitID", targetUnitID), callback);
    }

    public void SendMSG_stealTokenPVP(int casterUnitID, int targetUnitID, int pvpID, int opponentUserID, Action<ServerObj_Response> callback)
    {
        // pvpID and opponentUserID are sent as separate fields, alongside the caster and target
        // unit ids.
        SendMSG("stealTokenPVP", Fields("casterUnitID", casterUnitID, "targetUnitID", targetUnitID, "pvpID", pvpID, "opponentUserID", opponentUserID), callback);
    }

    public void SendMSG_stealTokenPVE(int casterUnitID, string battleEnemyID, string battleOverKey, Action<ServerObj_Response> callback)
    {
        SendMSG("stealTokenPVE", Fields("casterUnitID", casterUnitID, "battleEnemyID", battleEnemyID, "battleOverKey", battleOverKey), callback);
    }

    // Guild

    public void SendMSG_GuildGetOtherGuildInfo(int guildID, bool includeMembers, Action<ServerObj_Response> callback)
    {
        SendMSG("GuildGetOtherGuildInfo", Fields("guildID", guildID, "includeMembers", includeMembers), callback);
    }

    public void SendMSG_getGuildItem(Action<ServerObj_Response> callback)
    {
        // The gifts replace the user's before the caller reads them.
        SendMSG("getGuildItem", Fields(), (ServerObj_Response response) =>
        {
            // This wrapper runs after SendMSG has applied balances and progress, so setting the
            // gifts is the last update before the caller's callback. A failed reply leaves the
            // gifts unchanged.
            if (response != null && response.success)
            {
                BlitzHelper.currentUser.SetGuildGifts(response.gGifts);
            }
            if (callback != null)
            {
                callback(response);
            }
        });
    }

    public void SendMSG_DonateTokens(int tokenItemID, int count, int titanID, Action<ServerObj_Response> callback)
    {
        // As with every sender here, any currency, items or stamina in the reply reach the user
        // before callback runs.
        SendMSG("DonateTokens", Fields("tokenItemID", tokenItemID, "count", count, "titanID", titanID), callback);
    }
}
