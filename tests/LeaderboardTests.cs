using System.Collections.Generic;
using System.Reflection;
using ServerObjects;
using Xunit;

/// <summary>
/// The leaderboard jobs J50-J52 through the screens the running village opens: the arena cup's event menu
/// lists its linked leaderboard, the draft dungeon menu its weekly board, and the arena menu the season
/// results that the server holds for the player.
/// </summary>
public class LeaderboardTests : GameTest
{
    private const string Row = "MenuManager/Menu_EventArenaChallenge(Clone)/m_List/m_Content/listItem_EventLeaderboard(Clone)/";
    private const string DDRow = "MenuManager/Menu_DraftDungeon/Leaderboard/m_List/m_Content/ListItem_DDLeaderboardPanel(Clone)/";
    private const string Results = "MenuManager/Menu_Pvp/SeasonsLeaderboard/";

    [Fact]
    public void J50_EventLeaderboard_ListsPlayerAndGuildRowsWithRewardsAndOpensTheGuildWithItsPoints()
    {
        EnterVillage();
        Do("call TrackingBadgeList BadgeClicked s_arena");
        Do("wait 0.5");
        Do("press MenuManager/Menu_EventArenaChallenge(Clone)/m_LeaderboardButton");
        Do("wait 1");
        string show = Show();
        Assert.Contains(Row + "m_RankingText: 1\n" + Row + "m_UsernameText: Brenna\n" + Row + "m_TrophyCountText: 1,500\n" + Row + "m_RewardList/listItem_HorizontalReward(Clone)/m_QuantityText: x1\n", show);
        Assert.Contains(Row + "m_UsernameText: " + BlitzHelper.currentUser.GetUsername() + "\n" + Row + "m_TrophyCountText: 0\n", show);
        Assert.Contains(Row + "m_TrophyCountText: 2,200\n", show);
        Assert.Contains(Row + "m_GuildName: Sample Guild\n", show);

        // The guild row's press fetches the guild and opens its members with their event points.
        Do("press " + Row + "m_GuildInfo");
        Do("wait 3");
        try
        {
            Assert.Contains("MenuManager/Menu_GuildMembers(Clone)/guildMemberTransform/Brenna/pointsText: 1,500\n", Show());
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
        Do("call VillageManager OpenMenu Menu_DraftDungeon");
        Do("press MenuManager/Menu_DraftDungeon/LeaderboardButton");
        Do("wait 1");
        string show = Show();
        // Rank 1 earns weekly reward 1: its coins, crowns and the two items its crafting id holds; the fifth slot hides.
        Assert.Contains(DDRow + "m_RankText: 1\n" + DDRow + "m_PlayerLevelText: 1\n" + DDRow + "m_PlayerNameText: Brenna\n" + DDRow + "m_GuildNameText: Sample Guild\n" + DDRow + "m_BattlesWonText: 12\n"
            + DDRow + "Reward0/m_QuantityText: x500\n" + DDRow + "Reward1/m_QuantityText: x20\n" + DDRow + "Reward2/m_QuantityText: x1\n" + DDRow + "Reward3/m_QuantityText: x1\n" + DDRow + "m_RankText: 2\n", show);
        // A player without wins is off the board: no rank, no rewards.
        Assert.Contains(DDRow + "m_RankText: -\n" + DDRow + "m_PlayerLevelText: 1\n" + DDRow + "m_PlayerNameText: " + BlitzHelper.currentUser.GetUsername() + "\n" + DDRow + "m_GuildNameText: \n" + DDRow + "m_BattlesWonText: 0\n" + DDRow + "m_PlayerAvatarContainer/", show);

        Do("press " + DDRow.TrimEnd('/'));
        Assert.Equal("Brenna", UnityEngine.Object.FindObjectOfType<subMenu_DraftDungeonLeaderBoard>().currentSelected.m_Player.username);
    }

    // The arena menu opened: the server's waiting brawl result comes with its brawl, and the results screen shows it.
    private void OpenArenaWithResults()
    {
        EnterVillage();
        Do("press VillageManager/VillageMain/ButtonPvp");
        Do("wait 1");
        Assert.Contains(Results + "m_BannerText: TXT_UI_ArenaSeason_BrawlResults\n" + Results + "m_RankTitleText: TXT_UI_Pvp_YourRank\n" + Results + "m_RankValueText: 2\n", Show());
    }

    // The collect button, then the reward sequence's continue.
    private void Collect(string reward)
    {
        Do("call subMenu_SeasonsLeaderboard OnCollectRewardsButtonClicked");
        Do("wait 2");
        Assert.Contains("MenuManager/Menu_RewardSequence/m_Rewards/m_Content/listItem_GenericItem(Clone)/m_QuantityText: x1\n", Show());
        Assert.Equal(reward, Field<ServerObj_Response>(UnityEngine.Object.FindObjectOfType<RewardSequenceScreen>(), "m_Response").itemsAdded[0].itemID.ToString());
        Do("call RewardSequenceScreen ButtonContinue");
        Do("wait 1");
    }

    [Fact]
    public void J52_SeasonResults_ShowTheBrawlThenAfterItsRewardTheSeasonAndItsFullBoard()
    {
        OpenArenaWithResults();
        string show = Show();
        Assert.Contains(Results + "m_PointsTitleText: TXT_UI_ArenaSeason_BrawlRecord\n" + Results + "m_PointsValueText: 40\n", show);
        Assert.Contains(Results + "m_LeaderboardItemParent/listItem_SeasonsLeaderboard(Clone)/m_RankingText: 1\n" + Results + "m_LeaderboardItemParent/listItem_SeasonsLeaderboard(Clone)/m_RankingChangeText: \n"
            + Results + "m_LeaderboardItemParent/listItem_SeasonsLeaderboard(Clone)/m_UsernameText: Brenna\n", show);

        // The brawl's reward came with the results (item 9033); then the season's tab.
        Collect("9033");
        Assert.Contains(Results + "m_BannerText: TXT_UI_ArenaSeason_SeasonResults\n", Show());

        Do("call subMenu_SeasonsLeaderboard OnViewLeaderboardsButtonClicked");
        Do("wait 1");
        Assert.Contains("Menu_PvpLeaderboard/m_LeaderboardItemParent/listItem_SeasonsLeaderboard(Clone)/m_UsernameText: Brenna\n", Show());
    }

    [Fact]
    public void J52_SeasonResults_TheSeasonRewardIsCollectedOnceAndASecondClaimIsRefused()
    {
        OpenArenaWithResults();
        Collect("9033");
        // The season's reward for rank 2-10 (item 9031), claimed from the server; the screen then closes.
        Collect("9031");
        Assert.False(UnityEngine.Object.FindObjectOfType<menu_Pvp>().m_SeasonsLeaderboard.gameObject.activeSelf);

        ServerObj_Response again = null;
        ServerManager.Instance.SendMSG_claimBigBrawlRewards(resp => again = resp);
        Assert.True(RunUntil(() => again != null, 5));
        Assert.False(again.success);
    }

    [Fact]
    public void J52_SeasonResults_ARefusedClaimFreesTheButtons()
    {
        OpenArenaWithResults();
        Collect("9033");
        ServerObj_Response first = null;
        ServerManager.Instance.SendMSG_claimBigBrawlRewards(resp => first = resp);
        Assert.True(RunUntil(() => first != null && first.success, 5));

        Do("call subMenu_SeasonsLeaderboard OnCollectRewardsButtonClicked");
        Do("wait 2");
        Do("call subMenu_SeasonsLeaderboard OnViewLeaderboardsButtonClicked");
        Do("wait 1");
        Assert.Contains("Menu_PvpLeaderboard/m_LeaderboardItemParent/listItem_SeasonsLeaderboard(Clone)/m_UsernameText: Brenna\n", Show());
    }
}
