/*
 * Every public method funnels into Record, so all events share one format and one store, whatever
 * their arguments. Some parameters, such as the response and battle data in DoBattleStart or the
 * extra object in the purchase methods, never reach the line; only the values passed on to Record
 * are written. Each line is appended to m_Events and also written to the Unity log. The area field
 * is read at record time, so setting it changes the suffix of every later event.
 */
using System.Collections.Generic;
using UnityEngine.Purchasing;

/// <summary>
/// Records the game's analytics events: session, loading, tutorial, battles, purchases and guild
/// actions. The events are kept in memory and written to the log; nothing leaves this machine.
/// </summary>
public class AnalyticsManager : Singleton<AnalyticsManager>
{
    /// <summary>
    /// The part of the game the player is in, sent with every event.
    /// </summary>
    public string area;

    private string m_Url;
    private readonly List<string> m_Events = new List<string>();

    private void Record(string name, params object[] values)
    {
        string line = name + (values.Length > 0 ? " " + string.Join(",", values) : "") + (string.IsNullOrEmpty(area) ? "" : " @" + area);
        m_Events.Add(line);
        UnityEngine.Debug.Log("AnalyticsManager: " + line);
    }

    public void SetUrl(string url)
    {
        m_Url = url;
    }

    public void DoEndpoints(string url, string assetBundleAddress, string serverAddress, string jsonAddress, string environment)
    {
        Record("endpoints", url, assetBundleAddress, serverAddress, jsonAddress, environment);
    }

    public void DoInstall()
    {
        Record("install");
    }

    public void DoSessionStart()
    {
        Record("sessionStart");
    }

    public void LoadScreen(float seconds, bool firstLoad)
    {
        Record("loadScreen", seconds, firstLoad);
    }

    public void DoTutorialStep(string step, int stepNumber)
    {
        Record("tutorialStep", step, stepNumber);
    }

    public void DoTutorialWave(int battleID, int wave)
    {
        Record("tutorialWave", battleID, wave);
    }

    /// <summary>
    /// The hero ids are joined with "|" so they stay one field inside the comma-separated line;
    /// heroIDs must not be null.
    /// </summary>
    public void DoBattleStart(ServerObjects.ServerObj_Response response, object battleData, string mode, int opponentUserID, List<int> heroIDs)
    {
        Record("battleStart", mode, opponentUserID, string.Join("|", heroIDs));
    }

    /// <summary>
    /// A null die records an empty id, and a null response records unit 0.
    /// </summary>
    public void DieHeroRolled(ServerObjects.ServerObj_Response response, GSDiceEventItem die)
    {
        Record("dieHeroRolled", die != null ? die.id : null, response != null ? response.unitID : 0);
    }

    public void IAPPurchased(PurchaseEventArgs args)
    {
        Record("iapPurchased", args.purchasedProduct.definition.id);
    }

    public void IAPFailed(PurchaseEventArgs args)
    {
        Record("iapFailed", args.purchasedProduct.definition.id);
    }

    public void PurchaseMade(string itemName, string itemID, int count, int cost, string currency, object extra, string tab)
    {
        Record("purchaseMade", itemName, itemID, count, cost, currency, tab);
    }

    public void PurchaseFailed(string itemName, string itemID, int count, int cost, string currency, object extra, string tab)
    {
        Record("purchaseFailed", itemName, itemID, count, cost, currency, tab);
    }

    public void GuildJoined(bool created)
    {
        Record("guildJoined", created);
    }

    public void GuildLeft()
    {
        Record("guildLeft");
    }

    public void GuildManagement(int memberID, int oldRank, int newRank)
    {
        Record("guildManagement", memberID, oldRank, newRank);
    }

    /// <summary>
    /// A null donation records 0 points, and a null guild in GuildRewardCollected records guild 0.
    /// </summary>
    public void GuildDonate(ServerObjects.ServerObj_Response.DonationData donation)
    {
        Record("guildDonate", donation != null ? donation.points : 0);
    }

    public void GuildRewardCollected(ServerObjects.GuildInfo guildInfo)
    {
        Record("guildRewardCollected", guildInfo != null ? guildInfo.guildID : 0);
    }
}
