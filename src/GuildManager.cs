using System;
using System.Collections.Generic;
using ServerObjects;

/// <summary>
/// Sends the guild messages for the local player and hands each reply to the caller's callback. A
/// request that fails gives a reply with success false, so callbacks can read it without a null
/// check.
/// </summary>
public class GuildManager : Singleton<GuildManager>
{
    /// <summary>
    /// The player's own guild. The flags ask for the member list, the activity log and join
    /// requests, the chat messages, and the gifts and unopened chests.
    /// </summary>
    public void GetLocalGuildInfo(bool members, bool activityLog, bool chat, bool gifts, Action<ServerObj_Response> callback)
    {
        Send("GuildGetLocalGuildInfo", ServerManager.Fields("members", members, "activityLog", activityLog, "chat", chat, "gifts", gifts), callback);
    }

    /// <summary>
    /// Any guild by id, with its members when asked.
    /// </summary>
    public void GetGuildInfo(int guildID, bool includeMembers, Action<ServerObj_Response> callback)
    {
        Send("GuildGetOtherGuildInfo", ServerManager.Fields("guildID", guildID, "includeMembers", includeMembers), callback);
    }

    /// <summary>
    /// Chat messages numbered above lastMessageNum.
    /// </summary>
    public void GetLatestChatMessages(int lastMessageNum, Action<ServerObj_Response> callback)
    {
        Send("GuildGetChatMessages", ServerManager.Fields("lastMsgNum", lastMessageNum), callback);
    }

    public void SendChatMessage(string message, Action<ServerObj_Response> callback)
    {
        Send("GuildSendChatMessage", ServerManager.Fields("msg", message), callback);
    }

    public void GetActivityLogs(Action<ServerObj_Response> callback)
    {
        Send("GuildGetActivityLog", ServerManager.Fields(), callback);
    }

    /// <summary>
    /// Opens the chest earned at titanExp for the titan; the reply carries the rewards.
    /// </summary>
    public void OpenChest(int titanExp, int titanID, Action<ServerObj_Response> callback)
    {
        Send("GuildOpenChest", ServerManager.Fields("titanExp", titanExp, "titanID", titanID), callback);
    }

    /// <summary>
    /// Gives a member a new rank (a GuildRank value, the server's rank number).
    /// </summary>
    public void AdjustRank(int userID, int rank, Action<ServerObj_Response> callback)
    {
        Send("GuildAdjustRank", ServerManager.Fields("memberID", userID, "rank", rank), callback);
    }

    public void KickMember(int userID, Action<ServerObj_Response> callback)
    {
        Send("GuildKickMember", ServerManager.Fields("memberID", userID), callback);
    }

    /// <summary>
    /// Joins a guild that anyone may join; the reply carries guildInfo and joinedGuildID.
    /// </summary>
    public void GuildJoinOpen(int guildID, Action<ServerObj_Response> callback)
    {
        Send("GuildJoinOpen", ServerManager.Fields("guildID", guildID), callback);
    }

    /// <summary>
    /// Asks to join a guild that needs a request.
    /// </summary>
    public void GuildJoinRequest(int guildID, Action<ServerObj_Response> callback)
    {
        Send("GuildJoinRequest", ServerManager.Fields("guildID", guildID), callback);
    }

    public void Leave(Action<ServerObj_Response> callback)
    {
        Send("GuildLeave", ServerManager.Fields(), callback);
    }

    /// <summary>
    /// Buys a titan for the guild with the player's coins.
    /// </summary>
    public void UnlockTitan(int titanID, Action<ServerObj_Response> callback)
    {
        Send("GuildUnlockTitan", ServerManager.Fields("titanID", titanID), callback);
    }

    /// <summary>
    /// Makes one of the guild's unlocked titans the one it feeds; the reply carries guildInfo.
    /// </summary>
    public void EditGuild(int titanID, Action<ServerObj_Response> callback)
    {
        Send("GuildEdit", ServerManager.Fields("titanID", titanID), callback);
    }

    /// <summary>
    /// Redeems a gift; with all set, every gift with the same giftId is redeemed too.
    /// </summary>
    public void RedeemGift(GuildGift gift, bool all, Action<ServerObj_Response> callback)
    {
        Send("GuildRedeemGift", ServerManager.Fields("id", gift.id, "giftId", gift.giftId, "all", all), callback);
    }

    private void Send(string cmd, Dictionary<string, object> fields, Action<ServerObj_Response> callback)
    {
        ServerManager.Instance.SendWWWMessage("json", ServerManager.BuildMessage(cmd, fields), cmd, (string text) =>
        {
            ServerObj_Response response = ServerManager.ParseResponse(text);
            if (response == null)
            {
                response = new ServerObj_Response();
            }
            else if (response.success && response.currency != null)
            {
                // A reply that spent or gave coins carries the whole currency.
                CurrencyManager.updateCurrency(response.currency, cmd);
            }

            if (callback != null)
            {
                callback(response);
            }
        });
    }
}
