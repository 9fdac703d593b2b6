using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The guild jobs J44, J45 and J48 in the running village: the player joins the sample guild of the server
/// stand-in from its detail screen (menu_GuildMembers), which opens the guild screen (menu_Guild).
/// </summary>
public class GuildTests : GameTest
{
    private static VillageManager Village
    {
        get { return VillageManager.Instance; }
    }

    private void EnterVillage()
    {
        Start();
        Assert.True(RunUntil(() => BlitzHelper.startSceneRan && Object.FindObjectOfType<IntroTutorialManager>() != null));
        Do("call PostBattleClearManager EnterVillage");
        Assert.True(RunUntil(() => VillageManager.Instance != null && VillageManager.Instance.IsReady() && !LoadingManager.Instance.IsLoading()));
        Do("wait 1");
    }

    // Joins the sample guild (id 1) the way the guild's detail screen does, then opens the guild screen.
    private menu_Guild OpenGuild()
    {
        Guild guild = new Guild();
        guild.guildInfo = new ServerObjects.GuildInfo { guildID = 1 };
        Village.OpenMenu<menu_GuildMembers>(VillageManager.MenuType.Menu_GuildMembers, m => m.Setup(guild));
        Do("wait 2");
        Do("call menu_GuildMembers OnJoinClicked");
        Do("wait 3");
        Assert.True(Village.IsMenuOpen(VillageManager.MenuType.Menu_Guild));
        return Village.GetMenu<menu_Guild>(VillageManager.MenuType.Menu_Guild);
    }

    // The member ids the server stand-in gives: the sample guild's members.
    private static int[] ServerMemberIDs()
    {
        int[] ids = null;
        GuildManager.Instance.GetGuildInfo(1, true, resp => ids = Array.ConvertAll(resp.guildMembers, m => m.userID));
        Do("wait 1");
        return ids;
    }

    [Fact]
    public void J44_GuildScreen_ShowsTheGuildSendsChatAndPromotesDemotesAndKicksFromItsRows()
    {
        EnterVillage();
        menu_Guild menu = OpenGuild();
        string show = Show();
        Assert.Contains("Menu_Guild/guildName: Sample Guild\n", show);
        Assert.Contains("Menu_Guild/memberCountText: <color=#04e0b9>3</color>/30\n", show);
        Assert.Contains("Menu_Guild/titanLevelText: Lv 1\n", show);
        Assert.Contains("guildChatMessagePrefab(Clone)/messageText: Welcome to the guild!\n", show);

        // The joining player leads the leaderless sample guild: its chat goes out and comes back as its own row.
        menu.SendChatMessage("Hello guild");
        Do("wait 2");
        Assert.Contains("guildOwnChatMessagePrefab(Clone)/messageText: Hello guild\n", Show());

        // The officer who wrote the welcome is promoted one step, then demoted back, from the chat row.
        GuildMemberModify modify = (GuildMemberModify)typeof(menu_Guild).GetField("guildMemberModify", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(menu);
        menu.OnActivityLogClicked(Vector3.zero, 2, "Brenna", true);
        modify.OnPromoteClicked();
        modify.OnRankSelected((int)GuildRank.ViceLeader);
        Do("wait 1");
        Assert.Contains("guildChatMessagePrefab(Clone)/messagePlayerRankText: TXT_SCRIPTS_GuildMemberItem_ViceLeader\n", Show());
        menu.OnActivityLogClicked(Vector3.zero, 2, "Brenna", true);
        modify.OnDemoteClicked();
        modify.OnRankSelected((int)GuildRank.Officer);
        Do("wait 1");
        Assert.Contains("guildChatMessagePrefab(Clone)/messagePlayerRankText: TXT_SCRIPTS_GuildMemberItem_Officer\n", Show());

        menu.OnActivityLogClicked(Vector3.zero, 3, "Corwin", true);
        modify.OnKickClicked();
        Do("wait 1");
        Assert.DoesNotContain(3, ServerMemberIDs());
    }

    [Fact]
    public void J48_TokenDonation_AddsTitanPointsByRarityAChestAndALevel()
    {
        EnterVillage();
        OpenGuild();
        // The new player's two paladin tokens (a rarity-2 hero): 2 points each (GSGuildDonation), so 4 points
        // fill level 1's chest (every 2 points) and reach level 2 (4 exp).
        ServerObjects.ServerObj_Response reply = null;
        ServerManager.Instance.SendMSG_DonateTokens(208, 2, 295, resp => reply = resp);
        Assert.True(RunUntil(() => reply != null, 5));
        Assert.True(reply.success);
        Assert.Equal(4, reply.donationData.points);
        Assert.True(reply.donationData.chestAdded);
        Assert.Equal(295, reply.donationData.chestTitanID);
        Assert.Equal(4, reply.donationData.titan.exp);
        Assert.Equal(2, reply.donationData.titan.level);

        // The tokens are spent: a third is refused.
        reply = null;
        ServerManager.Instance.SendMSG_DonateTokens(208, 1, 295, resp => reply = resp);
        Assert.True(RunUntil(() => reply != null, 5));
        Assert.False(reply.success);
    }

    [Fact]
    public void J45_MemberList_PromotesAndKicksFromAMembersRow()
    {
        EnterVillage();
        OpenGuild();
        Do("call menu_Guild MembersClick");
        Do("wait 2");
        menu_GuildMembers members = Village.GetMenu<menu_GuildMembers>(VillageManager.MenuType.Menu_GuildMembers);
        Assert.True(Village.IsMenuOpen(VillageManager.MenuType.Menu_GuildMembers));
        GuildMemberModify modify = (GuildMemberModify)typeof(menu_GuildMembers).GetField("guildMemberModify", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(members);

        // The member row's click selects the member; the leader promotes Corwin from Goblin one step, to Scholar.
        GuildMemberItem corwin = Array.Find(members.GetComponentsInChildren<GuildMemberItem>(true), item => item.GetMember().PlayerID == 3);
        corwin.OnClicked();
        modify.OnPromoteClicked();
        modify.OnRankSelected((int)GuildRank.Scholar);
        Do("wait 1");
        Assert.Equal(GuildRank.Scholar, corwin.GetMember().MemberRank);

        corwin.OnClicked();
        modify.OnKickClicked();
        Do("wait 1");
        Assert.DoesNotContain(3, ServerMemberIDs());
    }
}
