using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The guild jobs J44-J48 in the running village: the player joins the sample guild of the server
/// stand-in from its detail screen (menu_GuildMembers), which opens the guild screen (menu_Guild).
/// </summary>
public class GuildTests : GameTest
{
    private static VillageManager Village
    {
        get { return VillageManager.Instance; }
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

    // The sample guild's members as the server stand-in gives them.
    private static ServerObjects.GuildMemberEntry[] ServerMembers()
    {
        ServerObjects.GuildMemberEntry[] members = null;
        GuildManager.Instance.GetGuildInfo(1, true, resp => members = resp.guildMembers);
        Do("wait 1");
        return members;
    }

    [Fact]
    public void J44_GuildScreen_ShowsTheGuildSendsChatAndPromotesDemotesAndKicksFromItsRows()
    {
        EnterVillage();
        menu_Guild menu = OpenGuild();
        string show = Show();
        Assert.Contains("Menu_Guild(Clone)/guildName: Sample Guild\n", show);
        Assert.Contains("Menu_Guild(Clone)/memberCountText: <color=#04e0b9>3</color>/30\n", show);
        Assert.Contains("Menu_Guild(Clone)/titanLevelText: Lv 1\n", show);
        Assert.Contains("guildChatMessagePrefab(Clone)/messageText: Welcome to the guild!\n", show);

        // The joining player leads the leaderless sample guild: its chat goes out and comes back as its own row.
        menu.SendChatMessage("Hello guild");
        Do("wait 2");
        Assert.Contains("guildOwnChatMessagePrefab(Clone)/messageText: Hello guild\n", Show());

        // The officer who wrote the welcome is promoted one step, then demoted back, from the chat row.
        GuildMemberModify modify = Field<GuildMemberModify>(menu, "guildMemberModify");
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
        Assert.DoesNotContain(ServerMembers(), m => m.userID == 3);
    }

    [Fact]
    public void J48_TokenDonation_OfAHeroNotOwned_AddsTitanPointsAChestALevelAndTheCoins()
    {
        EnterVillage();
        menu_Guild guild = OpenGuild();
        // The new player's two paladin tokens (a rarity-2 hero it does not own): 2 points each (GSGuildDonation), so 4
        // points fill level 1's chest (every 2 points) and reach level 2 (4 exp); 100 coins each.
        Do("call menu_Guild DonateTokenClick");
        Do("call DonationsPopup MoveDonator 8");
        Do("press MenuManager/Menu_Guild(Clone)/donateTokenGO/m_DonateButton");
        Do("press MenuManager/Menu_Guild(Clone)/donateTokenGO/m_DonateButton");
        Do("wait 7");
        Assert.Contains("Menu_Guild(Clone)/titanLevelText: Lv 2\n", Show());
        Assert.Single(guild.chests);

        // Opened again, the popup and the header show the balances of the reply: no paladin token, 1200 coins.
        Do("call menu_Guild DonateTokenClose");
        Do("call menu_Guild DonateTokenClick");
        Assert.Equal(0, BlitzHelper.currentUser.items[208]);
        string show = Show();
        Assert.Contains("donateTokenGO/m_Coins: 1200\n", show);
        Assert.Contains("VillageMain/txtCoins: 1200\n", show);
    }

    [Fact]
    public void J45_MemberList_AMembersRowOpensTheMembersProfile()
    {
        EnterVillage();
        OpenGuild();
        Do("call menu_Guild MembersClick");
        Do("wait 2");
        menu_GuildMembers members = Village.GetMenu<menu_GuildMembers>(VillageManager.MenuType.Menu_GuildMembers);
        GuildMemberModify modify = Field<GuildMemberModify>(members, "guildMemberModify");

        // A member row's profile button opens the member's profile.
        Array.Find(members.GetComponentsInChildren<GuildMemberItem>(true), item => item.GetMember().PlayerID == 2).OnClicked();
        modify.OnProfileClicked();
        Do("wait 1");
        Assert.Contains("MenuManager/Menu_PlayerProfile/m_GuildName: Sample Guild\n", Show());
        Assert.Contains("MenuManager/Menu_PlayerProfile/m_Username: Brenna\n", Show());
    }

    [Fact]
    public void J45_Demote_ToARankAboveTheMembersOwn_IsRefusedFromTheChatRowAndFromTheMemberList()
    {
        EnterVillage();
        menu_Guild menu = OpenGuild();
        // The leader picks vice leader in the demote selector of the officer Brenna: she stays an officer.
        GuildMemberModify modify = Field<GuildMemberModify>(menu, "guildMemberModify");
        menu.OnActivityLogClicked(Vector3.zero, 2, "Brenna", true);
        modify.OnDemoteClicked();
        modify.OnRankSelected((int)GuildRank.ViceLeader);
        Do("wait 1");
        Assert.Equal((int)GuildRank.Officer, Array.Find(ServerMembers(), m => m.userID == 2).rank);

        Do("call menu_Guild MembersClick");
        Do("wait 2");
        menu_GuildMembers members = Village.GetMenu<menu_GuildMembers>(VillageManager.MenuType.Menu_GuildMembers);
        modify = Field<GuildMemberModify>(members, "guildMemberModify");
        Array.Find(members.GetComponentsInChildren<GuildMemberItem>(true), item => item.GetMember().PlayerID == 2).OnClicked();
        modify.OnDemoteClicked();
        modify.OnRankSelected((int)GuildRank.ViceLeader);
        Do("wait 1");
        Assert.Equal((int)GuildRank.Officer, Array.Find(ServerMembers(), m => m.userID == 2).rank);
    }

    // Every row of the open gift screen: its title, and its counter when it stacks gifts.
    private static string[] GiftRows()
    {
        listItem_GuildGifts[] rows = Village.GetMenu<menu_GuildGifts>(VillageManager.MenuType.Menu_GuildGifts).GetComponentsInChildren<listItem_GuildGifts>();
        return Array.ConvertAll(rows, row => row.titleText.text + (row.counterText.gameObject.activeSelf ? " " + row.counterText.text : ""));
    }

    [Fact]
    public void J46_GuildGifts_StackGiftsOfHiddenGiversAndRedeemAStackAtOnce()
    {
        EnterVillage();
        OpenGuild();
        Do("call menu_Guild OpenGuildItemMenu");
        Do("wait 2");
        Assert.Contains("listItem_GuildGifts(Clone)/giverText: Brenna\n", Show());
        Assert.Equal(new[] { "Hero Pack", "Event Chest x2" }, GiftRows());

        // The hero pack redeemed, the screen opened again is a new copy: the stack left, once.
        Do("call listItem_GuildGifts OnRedeemClicked");
        Do("wait 2");
        Do("call RewardSequenceScreen ButtonContinue");
        Do("call menu_GuildGifts CloseMenu");
        Do("call menu_Guild OpenGuildItemMenu");
        Do("wait 2");
        Assert.Equal(new[] { "Event Chest x2" }, GiftRows());

        // Redeeming the stack redeems both chests: each gives its awakening gem.
        Do("call listItem_GuildGifts OnRedeemClicked");
        Do("wait 2");
        Assert.Equal(2, Village.GetMenu<RewardSequenceScreen>(VillageManager.MenuType.Menu_RewardSequence).GetComponentsInChildren<listItem_GenericItem>().Length);
        ServerObjects.ServerObj_Response gifts = null;
        ServerManager.Instance.SendMSG_getGuildItem(resp => gifts = resp);
        Assert.True(RunUntil(() => gifts != null, 5));
        Assert.Empty(gifts.gGifts);
        Assert.Empty(BlitzHelper.currentUser.GuildGifts);

        // With the last gift redeemed the screen tells that there are none.
        GameObject none = Field<GameObject>(Village.GetMenu<menu_GuildGifts>(VillageManager.MenuType.Menu_GuildGifts), "m_NoGifts");
        Assert.Empty(GiftRows());
        Assert.True(none.activeSelf);
    }

    [Fact]
    public void J47_GuildTitans_UnlockATitanAndMakeItTheGuildsTitan()
    {
        EnterVillage();
        OpenGuild();
        Village.OpenMenu<menu_GuildHub>(VillageManager.MenuType.Menu_GuildHub, m => m.Setup(menu_GuildHub.GuildHubType.Edit));
        Do("press MenuManager/Menu_GuildHub/TitanButton");
        Do("wait 2");
        string show = Show();
        Assert.Contains("Menu_GuildGods(Clone)/Titan295/selectedButton/Text: Selected\n", show);
        Assert.Contains("Menu_GuildGods(Clone)/Titan296/lockImage/Text: Locked\n", show);
        Assert.Contains("Menu_GuildGods(Clone)/Titan296/costText: 500\n", show);

        // The leader buys the marsh titan with 500 of its 1000 coins, then switches the guild to it.
        Do("press MenuManager/Menu_GuildGods(Clone)/Titan296/unlockButton");
        Do("wait 2");
        Assert.Contains("Menu_GuildGods(Clone)/Titan296/switchButton/Text: Switch\n", Show());
        Assert.Equal(500, CurrencyManager.getCurrency(CurrencyManager.CurrencyType.coins));
        Do("press MenuManager/Menu_GuildGods(Clone)/Titan296/switchButton");
        Assert.Equal(296, Village.GetMenu<menu_GuildHub>(VillageManager.MenuType.Menu_GuildHub).SelectedTitanID);
        Do("press MenuManager/Menu_GuildHub/SaveButton");
        Do("wait 2");
        Assert.Contains("Menu_Guild(Clone)/titanName: TITAN OF THE MARSH\n", Show());
        ServerObjects.ServerObj_Response info = null;
        GuildManager.Instance.GetLocalGuildInfo(false, false, false, false, resp => info = resp);
        Assert.True(RunUntil(() => info != null, 5));
        Assert.Equal(296, info.guildInfo.guildTitanID);
        Assert.Equal(2, info.guildInfo.titanList.Count);
    }

    [Fact]
    public void J47_GuildTitans_ATitanWhoseModelFailsToLoadLeavesTheListShown()
    {
        EnterVillage();
        OpenGuild();
        // The marsh titan without its character row: its model loads as null.
        GSCharacter.data.Remove(GSCharacter.ByClassID(296).id);
        Village.OpenMenu<menu_GuildHub>(VillageManager.MenuType.Menu_GuildHub, m => m.Setup(menu_GuildHub.GuildHubType.Edit));
        Do("press MenuManager/Menu_GuildHub/TitanButton");
        Do("wait 2");
        Assert.Equal(1f, Village.GetMenu<menu_GuildGods>(VillageManager.MenuType.Menu_GuildGods).canvasGroup.alpha);
    }

    [Fact]
    public void J44_TitanChest_ADonationFillsTheTitanBarAndItsChestOpensIntoTheTitanRewards()
    {
        EnterVillage();
        menu_Guild guild = OpenGuild();
        // Two barbarian tokens (rarity 1, a point each) fill half of level 1 (4 exp) and its chest (every 2 points).
        Do("call menu_Guild DonateTokenClick");
        Do("call DonationsPopup MoveDonator 1");
        Do("call DonationsPopup Donate");
        // The barbarian is the guild's bonus hero: twice the 50 coins of its rarity.
        Assert.Contains("donateTokenGO/m_DonationCoinRewardText: +100\n", Show());
        Do("call DonationsPopup Donate");
        Do("wait 7");
        Assert.Equal(0.502f, guild.titanXPImage.fillAmount, 3);
        Assert.Single(guild.chests);

        Do("call menu_Guild TitanChestCollectButton");
        Do("wait 2");
        Do("call menu_Guild InitializeRewardsSequenceEvent");
        Do("wait 1");
        // The level 1 reward of the titan: a tome of lore.
        listItem_GenericItem reward = Assert.Single(Village.GetMenu<RewardSequenceScreen>(VillageManager.MenuType.Menu_RewardSequence).GetComponentsInChildren<listItem_GenericItem>());
        Do("call RewardSequenceScreen ButtonContinue");
        Do("wait 1");
        Assert.Empty(guild.chests);
        ServerObjects.ServerObj_Response info = null;
        GuildManager.Instance.GetLocalGuildInfo(false, false, false, true, resp => info = resp);
        Assert.True(RunUntil(() => info != null, 5));
        Assert.Empty(info.unopenedChests);
    }

    [Fact]
    public void TitanLevelBar_FillsBetweenItsEndsByTheExpWithinTheLevelAndStaysAtTheTopLevel()
    {
        EnterVillage();
        menu_Guild guild = OpenGuild();
        // Level 2 runs from 4 to 20 exp: 12 exp is half way, 0.047 + 0.5 * (0.957 - 0.047).
        guild.SetTitanXPBar(2, 12);
        Assert.Equal(0.502f, guild.titanXPImage.fillAmount, 3);
        guild.SetTitanXPBar(2, 4);
        Assert.Equal(0.047f, guild.titanXPImage.fillAmount, 3);
        // At level 5, the top of the table, the bar keeps its fill.
        guild.SetTitanXPBar(5, 400);
        Assert.Equal(0.047f, guild.titanXPImage.fillAmount, 3);
    }

    [Fact]
    public void J45_JoinRequest_AGuildFoundByIdThatTakesRequestsIsAskedAndKeptPending()
    {
        EnterVillage();
        // A player in no guild is sent from the guild screen to the hub, where it looks up guild 2.
        Do("call VillageManager ButtonGuild");
        Do("wait 2");
        Assert.True(Village.IsMenuOpen(VillageManager.MenuType.Menu_GuildHub));
        Do("type MenuManager/Menu_GuildHub/searchInput 2");
        Do("press MenuManager/Menu_GuildHub/SearchButton");
        Do("wait 2");
        string show = Show();
        Assert.Contains("Menu_GuildMembers(Clone)/guildNameText: Closed Circle\n", show);
        Assert.Contains("Menu_GuildMembers(Clone)/guildType: TXT_SCRIPTS_GuildMembers_Private\n", show);

        Do("call menu_GuildMembers OnJoinClicked");
        Do("wait 1");
        Do("call menu_GuildMembers CloseMenu");
        Assert.Equal("[2]", BlitzPlayerPrefs.GetString("PendingGuildIds"));
        Assert.Null(BlitzHelper.currentUser.guild);

        // The detail screen opened again is a new copy: the open sample guild lists its own members and is joined.
        Do("type MenuManager/Menu_GuildHub/searchInput 1");
        Do("press MenuManager/Menu_GuildHub/SearchButton");
        Do("wait 2");
        Assert.Equal(2, Village.GetMenu<menu_GuildMembers>(VillageManager.MenuType.Menu_GuildMembers).GetComponentsInChildren<GuildMemberItem>().Length);
        Do("call menu_GuildMembers OnJoinClicked");
        Do("wait 3");
        // The guild screen opened a second time shows its titan again.
        Do("call menu_Guild CloseMenu");
        Do("call VillageManager ButtonGuild");
        Do("wait 2");
        Assert.Contains("Menu_Guild(Clone)/titanName: TITAN OF THE DEEP\n", Show());
    }
}

/// <summary>
/// The guild's static tables, from inline JSON.
/// </summary>
public class GuildTableTests : TableTest
{
    [Fact]
    public void GuildGifts_ByNameId_AfterAReload_FindsTheNewRows()
    {
        GSGuildGifts.LoadFromText("[{'id':'1','name_id':'gift_a','title':'Old'}]");
        Assert.Equal("Old", GSGuildGifts.ByNameId("gift_a").title);

        GSGuildGifts.LoadFromText("[{'id':'1','name_id':'gift_a','title':'New'},{'id':'2','name_id':'gift_b','title':'Added'}]");
        Assert.Equal("New", GSGuildGifts.ByNameId("gift_a").title);
        Assert.Equal("Added", GSGuildGifts.ByNameId("gift_b").title);
    }
}
