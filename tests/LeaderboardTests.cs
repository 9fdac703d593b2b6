using System;
using System.Collections.Generic;
using System.Reflection;
using ServerObjects;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The leaderboard jobs J50-J52 in the running village. Nothing in the game opens these lists, so each test sets
/// them up as their screen would: the event leaderboard's rows from the server stand-in's GetLeaderboardRanking,
/// the draft dungeon's rows from sample rankings, and the season results from the server's season board.
/// </summary>
public class LeaderboardTests : GameTest
{
    private const string EVENT_ID = "lb_tournament";

    private ServerObj_Response Send(Action<Action<ServerObj_Response>> send)
    {
        ServerObj_Response reply = null;
        send(resp => reply = resp);
        Assert.True(RunUntil(() => reply != null, 5));
        return reply;
    }

    // A new object carrying T under the menus' canvas, where the screen holding it would be.
    private static T OnMenus<T>(string name) where T : Component
    {
        GameObject go = new GameObject(name, typeof(RectTransform), typeof(T));
        go.transform.SetParent(Object.FindObjectOfType<MenuManager>().transform, false);
        return go.GetComponent<T>();
    }

    // The reward icons a row lists.
    private static string Rewards(Component row)
    {
        List<string> icons = new List<string>();
        foreach (listItem_HorizontalReward reward in row.GetComponentsInChildren<listItem_HorizontalReward>())
        {
            icons.Add(Field<string>(Field<object>(reward, "m_Icon"), "m_SpriteName"));
        }
        return string.Join(",", icons);
    }

    [Fact]
    public void J50_EventLeaderboard_ListsPlayerAndGuildRowsWithRewardsByRankAndOpensTheGuildWithItsPoints()
    {
        EnterVillage();
        ServerObj_Response reply = Send(cb => ServerManager.Instance.SendMSG_GetLeaderboardRanking(EVENT_ID, cb));
        List<EventRankedItemData> rows = reply.users.ConvertAll(u => new EventRankedItemData { user = u, eventID = EVENT_ID });
        // A fourth player, past the reward ranks.
        rows.Add(new EventRankedItemData { user = new LeaderboardUser { index = 3, userID = 99, username = "Dara", points = 1, rank = 4 }, eventID = EVENT_ID });
        rows.AddRange(reply.guilds.ConvertAll(g => new EventRankedItemData { guild = g, eventID = EVENT_ID }));
        ScrollBox2 list = OnMenus<ScrollBox2>("EventLeaderboard");
        list.AddItems(rows, Engine.Prefab("listItem_EventLeaderboard", typeof(RectTransform), typeof(listItem_EventLeaderboard)), false);
        Do("wait 1");
        string show = Show();
        string row = "MenuManager/EventLeaderboard/m_Content/listItem_EventLeaderboard(Clone)/";
        Assert.Contains(row + "m_RankingText: 1\n" + row + "m_UsernameText: Brenna\n" + row + "m_TrophyCountText: 1,500\n", show);
        Assert.Contains(row + "m_UsernameText: " + BlitzHelper.currentUser.GetUsername() + "\n" + row + "m_TrophyCountText: 0\n", show);
        Assert.Contains(row + "m_UserGuildName: TXT_SCRIPTS_Generic_NoGuild\n", show);
        Assert.Contains(row + "m_TrophyCountText: 2,200\n", show);
        Assert.Contains(row + "m_GuildName: Sample Guild\n", show);

        // Personal ranks 1 and 2-3 and guild rank 1 earn their GSLeaderboardEventReward rows; rank 4 none.
        listItem_EventLeaderboard[] items = list.GetComponentsInChildren<listItem_EventLeaderboard>();
        Assert.Equal(new[] { "item_awakegem", "item_summonkey", "item_summonkey", "", "item_crowns" }, Array.ConvertAll(items, Rewards));

        // The guild row's button fetches the guild and opens its members with their event points.
        items[4].ButtonShowGuildPopup();
        Do("wait 3");
        Assert.True(VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_GuildMembers));
        Assert.Contains("Menu_GuildMembers(Clone)/guildMemberTransform/Brenna/pointsText: 1,500\n", Show());
        try
        {
            Assert.Equal(1500, LeaderboardEvent.GetCurrentEventPointsForUser(2));
            Assert.Equal(2200, LeaderboardEvent.GetCurrentEventPointsForGuild(1));
        }
        finally
        {
            foreach (string table in new[] { "s_UserLeaderboardEntries", "s_GuildLeaderboardEntries" })
            {
                ((Dictionary<string, Dictionary<int, int>>)typeof(LeaderboardEvent).GetField(table, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            }
        }
    }

    [Fact]
    public void J51_DraftDungeonLeaderboard_ShowsRanksScoresAndRewardsAndSelectsTheTappedRow()
    {
        EnterVillage();
        subMenu_DraftDungeonLeaderBoard board = OnMenus<subMenu_DraftDungeonLeaderBoard>("subMenu_DraftDungeonLeaderBoard");
        ScrollBox2 list = board.gameObject.AddComponent<ScrollBox2>();
        // The row prefab's five reward slots and three rank medals.
        GameObject prefab = Engine.Prefab("ListItem_DDLeaderboardPanel", typeof(RectTransform), typeof(ListItem_DDLeaderboardPanel));
        ListItem_DDLeaderboardPanel panel = prefab.GetComponent<ListItem_DDLeaderboardPanel>();
        for (int i = 0; i < 5; i++)
        {
            GameObject slot = Engine.Prefab("Reward" + i, typeof(RectTransform), typeof(listItem_GenericItem));
            slot.transform.SetParent(prefab.transform, false);
            panel.m_ItemRewards.Add(slot.GetComponent<listItem_GenericItem>());
        }
        panel.m_RankIcons = new List<Sprite> { Resources.Load<Sprite>("rank_gold"), Resources.Load<Sprite>("rank_silver"), Resources.Load<Sprite>("rank_bronze") };

        Vector3? tapped = null;
        List<DraftDungeonPlayerRanking> rows = new List<DraftDungeonPlayerRanking>
        {
            new DraftDungeonPlayerRanking
            {
                user = new DungeonPlayer { userID = 2, username = "Brenna", level = 7, guildname = "Sample Guild", guildFlag = 0 },
                rank = new DraftDungeonManager.RankList { m_Rank = 1, m_Score = 12, m_Reward = GSStaticData<GSDraftDungeonWeeklyReward>.ByID("1") },
                DDBRef = board, clickCallback = (position, show) => tapped = position,
            },
            new DraftDungeonPlayerRanking
            {
                user = new DungeonPlayer { userID = BlitzHelper.currentUser.ID, username = BlitzHelper.currentUser.GetUsername(), level = 1, guildFlag = -1 },
                rank = new DraftDungeonManager.RankList { m_Rank = 0, m_Score = 0 },
                DDBRef = board,
            },
        };
        list.AddItems(rows, prefab, false);
        Do("wait 1");
        string show = Show();
        string row = "MenuManager/subMenu_DraftDungeonLeaderBoard/m_Content/ListItem_DDLeaderboardPanel(Clone)/";
        // Rank 1 earns reward 1: its coins, crowns and the two items its crafting id holds; the fifth slot hides.
        Assert.Contains(row + "m_RankText: 1\n" + row + "m_PlayerLevelText: 7\n" + row + "m_PlayerNameText: Brenna\n" + row + "m_GuildNameText: Sample Guild\n" + row + "m_BattlesWonText: 12\n"
            + row + "Reward0/m_QuantityText: x500\n" + row + "Reward1/m_QuantityText: x20\n" + row + "Reward2/m_QuantityText: x1\n" + row + "Reward3/m_QuantityText: x1\n" + row + "m_RankText: -\n", show);
        ListItem_DDLeaderboardPanel first = list.FindListItem<ListItem_DDLeaderboardPanel>(p => p.m_Player.userID == 2);
        ListItem_DDLeaderboardPanel self = list.FindListItem<ListItem_DDLeaderboardPanel>(p => p.m_Player.userID == BlitzHelper.currentUser.ID);
        Assert.Equal("rank_gold", first.m_RankBanner.sprite.name);
        // A player with no score is off the board: no medal, no rewards.
        Assert.False(self.m_RankBanner.gameObject.activeSelf);
        Assert.True(self.m_ItemRewards.TrueForAll(slot => !slot.gameObject.activeSelf));

        first.OnPointerClick();
        Assert.Same(first, board.currentSelected);
        Assert.Equal(first.modifyAnchor.position, tapped);
    }

    // The season results screen set up with the ended brawl's results (rank 2 on 40 points, one item granted)
    // and the player's standing on the server's season 1 board.
    private subMenu_SeasonsLeaderboard SeasonResults()
    {
        ServerObj_Response results = Send(cb => ServerManager.Instance.SendMSG_getBigBrawlRankings(1, 0, 5, cb, true));
        results.rank_info = new LeaderboardRanking { IsRanked = true, Rank = 2, Points = 40 };
        results.endedBrawl = new ServerObj_Response.EndedBrawl { tier = 1, users = results.leaderboardUsers.ConvertAll(u => u.user) };
        results.itemsAdded = new[] { new itemsAddedObj { itemID = 9033, quantity = 1 } };
        subMenu_SeasonsLeaderboard menu = OnMenus<subMenu_SeasonsLeaderboard>("subMenu_SeasonsLeaderboard");
        typeof(subMenu_SeasonsLeaderboard).GetField("m_LeaderboardItemPrefab", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(menu, Engine.Prefab("listItem_SeasonsLeaderboard", typeof(RectTransform), typeof(UnityEngine.UI.LayoutElement), typeof(listItem_SeasonsLeaderboard)));
        menu.Setup(results);
        return menu;
    }

    [Fact]
    public void J52_SeasonResults_ShowTheBrawlThenAfterItsRewardTheWorldWhoseRewardTheServerGrantsOnce()
    {
        EnterVillage();
        subMenu_SeasonsLeaderboard menu = SeasonResults();
        int worldRank = Field<ServerObj_Response>(menu, "m_BrawlLeaderboardResponse").season.RankInfo.Rank;
        Do("wait 1");
        string show = Show();
        string screen = "MenuManager/subMenu_SeasonsLeaderboard/";
        string row = screen + "m_LeaderboardItemParent/listItem_SeasonsLeaderboard(Clone)/";
        // The brawl tab shows the brawl's rank and points (not the season's 0).
        Assert.Contains(screen + "m_BannerText: TXT_UI_ArenaSeason_BrawlResults\n" + screen + "m_RankTitleText: TXT_UI_Pvp_YourRank\n" + screen + "m_RankValueText: 2\n", show);
        Assert.Contains(screen + "m_PointsValueText: 40\n", show);
        Assert.Contains(row + "m_RankingText: 1\n" + row + "m_RankingChangeText: \n" + row + "m_UsernameText: Brenna\n" + row + "m_TrophyCountText: 1,200\n", show);

        // The brawl's reward is already granted: it is shown, then the season's tab comes up.
        Do("call subMenu_SeasonsLeaderboard OnCollectRewardsButtonClicked");
        Do("wait 1");
        Assert.Contains("Menu_RewardSequence/", Show());
        Do("call RewardSequenceScreen ButtonContinue");
        Do("wait 1");
        show = Show();
        Assert.Contains(screen + "m_BannerText: TXT_UI_ArenaSeason_SeasonResults\n", show);
        Assert.Contains(screen + "m_RankValueText: " + worldRank + "\n", show);
        Assert.Contains(screen + "m_PointsValueText: 0\n", show);

        // Its full board lists the season's players.
        Do("call subMenu_SeasonsLeaderboard OnViewLeaderboardsButtonClicked");
        Do("wait 1");
        Assert.Contains("Menu_PvpLeaderboard/m_LeaderboardItemParent/listItem_SeasonsLeaderboard(Clone)/m_UsernameText: Brenna\n", Show());
        VillageManager.Instance.CloseMenu(VillageManager.MenuType.Menu_PvpLeaderboard);

        // The season's reward for the player's rank (2-10: item 9031) is claimed from the server, once.
        Do("call subMenu_SeasonsLeaderboard OnCollectRewardsButtonClicked");
        Do("wait 2");
        Assert.Equal(9031, Field<ServerObj_Response>(menu, "m_CollectRewardResponse").itemsAdded[0].itemID);
        Assert.Contains("Menu_RewardSequence/m_Rewards/m_Content/listItem_GenericItem(Clone)/m_QuantityText: x1\n", Show());
        Do("call RewardSequenceScreen ButtonContinue");
        Do("wait 1");
        Assert.False(menu.gameObject.activeSelf);
        Assert.True(Send(cb => ServerManager.Instance.SendMSG_getBigBrawlRankings(1, 0, 5, cb, true)).season.RankInfo.Collected);
        Assert.False(Send(cb => ServerManager.Instance.SendMSG_claimBigBrawlRewards(cb)).success);
    }
}
