using System;
using System.Collections.Generic;
using ServerObjects;

/// <summary>
/// The user's arena brawl (the group of players ranked together) and new-opponent requests.
/// </summary>
public class BrawlManager : Singleton<BrawlManager>
{
    /// <summary>
    /// The brawl as the server sends it.
    /// </summary>
    public class Brawl
    {
        public List<BrawlUser> users;
        /// <summary>DB timestamp at which the brawl ends.</summary>
        public long endTS;

        public long secondsUntilEnd
        {
            get { return endTS - DBTimeHelper.GetCurrentDBTimestamp(); }
        }
    }

    private Brawl m_Brawl;

    /// <summary>
    /// The last brawl received; null before the first.
    /// </summary>
    public Brawl GetBrawlCache()
    {
        return m_Brawl;
    }

    /// <summary>
    /// Passes the cached brawl while it runs, else asks the server; null when there is none.
    /// onReply gets the server's successful reply (which may hold an ended brawl's results).
    /// </summary>
    public void GetBrawl(Action<Brawl> onBrawl, Action<ServerObj_Response> onReply = null)
    {
        if (m_Brawl != null && m_Brawl.secondsUntilEnd > 0)
        {
            onBrawl(m_Brawl);
            return;
        }
        ServerManager.Instance.SendMSG_pvpGetBrawl(delegate(ServerObj_Response resp)
        {
            m_Brawl = resp != null && resp.success ? resp.brawl : null;
            onBrawl(m_Brawl);
            if (m_Brawl != null && onReply != null)
            {
                onReply(resp);
            }
        });
    }

    /// <summary>
    /// Asks the server for a new opponent; the server charges the refresh cost.
    /// </summary>
    public void NewOpponent(Action<ServerObj_Response> onResponse)
    {
        ServerManager.Instance.SendMSG_pvpNewOpponent(onResponse);
    }

    /// <summary>
    /// Asks the server for the opponent on offer (a first one when none is); free, unlike a new opponent.
    /// </summary>
    public void FindOpponent(Action<ServerObj_Response> onResponse)
    {
        ServerManager.Instance.SendMSG_pvpFindOpponent(onResponse);
    }

    /// <summary>
    /// Coins for the next new opponent: the first refresh of the day is free, then each one
    /// costs GSProperties "pvp new opponent cost" more than the last.
    /// </summary>
    public static int CalculateNewOpponentCost(int refreshCount)
    {
        return refreshCount * GSProperties.ByIdAsInt("pvp new opponent cost");
    }
}
