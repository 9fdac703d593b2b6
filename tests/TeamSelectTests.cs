using System.Collections.Generic;
using System.Linq;
using ServerObjects;
using UnityEngine;
using Xunit;

/// <summary>
/// The arena and side-quest team selects in the running village (J28, J29). The new player owns a Barbarian
/// (classID 1, wyld), an Ivy Druid (3, gaea) and a Bear (10, wyld); the server's arena defenders are Grimgor and
/// Lady Ashe (ArenaDefender); side quest 1 takes three heroes and needs a Barbarian and a gaea hero, quest 2 a
/// Ranger (SideQuest).
/// </summary>
public class TeamSelectTests : GameTest
{
    private static MapHeroPanel[] ListPanels(Component teamSelect)
    {
        return teamSelect.GetComponentsInChildren<MapHeroPanel>(true).Where(p => p.transform.parent.name == "Content").ToArray();
    }

    private ServerObj_Response Send(System.Action<System.Action<ServerObj_Response>> send)
    {
        ServerObj_Response reply = null;
        send(r => reply = r);
        Assert.True(RunUntil(() => reply != null, 5));
        return reply;
    }

    private SubMenu_PvpTeamSelect OpenArena()
    {
        Do("press VillageManager/VillageMain/ButtonPvp");
        Do("press MenuManager/Menu_Pvp/fightButton");
        Assert.True(RunUntil(() => VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_PvpVersus), 5));
        return VillageManager.Instance.GetMenu<menu_PvpVersusMenu>(VillageManager.MenuType.Menu_PvpVersus).teamSelect;
    }

    [Fact]
    public void J28_Arena_TeamSelectGetsAnOpponent_ANewOneForCoins_AndStartsTheMatch()
    {
        EnterVillage();
        // Past the placement matches, with the arena tutorials seen (keys 17, 170, 171, 173).
        foreach (int key in DB.PvpDB.s_PlacementMatchkeys.Concat(new[] { 17, 170, 171, 173 }))
        {
            BlitzHelper.currentUser.keys[key] = 1;
        }
        SubMenu_PvpTeamSelect teamSelect = OpenArena();
        string shown = Show();
        string first = shown.Contains("m_OpponentName: Grimgor") ? "Grimgor" : "Lady Ashe";
        Assert.Contains("TeamSelect/m_OpponentName: " + first, shown);
        Assert.Contains("TeamSelect/m_NewEnemyCost: 0", shown);
        Assert.Equal(3, teamSelect.m_EnemyPanels.Count(p => p.gameObject.activeSelf));

        // The day's first new opponent is free, the next costs 50 coins.
        long coins = CurrencyManager.getCurrency(CurrencyManager.CurrencyType.coins);
        Do("call SubMenu_PvpTeamSelect ButtonNewOpponent");
        Assert.True(RunUntil(() => !Show().Contains("m_OpponentName: " + first), 5));
        Assert.Contains("TeamSelect/m_NewEnemyCost: 50", Show());
        Do("call SubMenu_PvpTeamSelect ButtonNewOpponent");
        Assert.True(RunUntil(() => Show().Contains("m_OpponentName: " + first), 5));
        Assert.Equal(coins - 50, CurrencyManager.getCurrency(CurrencyManager.CurrencyType.coins));
        Assert.Contains("TeamSelect/m_NewEnemyCost: 100", Show());

        MapHeroPanel[] heroes = ListPanels(teamSelect);
        Assert.StartsWith("press: no active", Host.Execute("press MenuManager/Menu_PvpVersus(Clone)/TeamSelect/m_StartGameButton"));
        heroes[0].ButtonTapped();
        heroes[2].ButtonTapped();
        Assert.Contains("TeamSelect/m_PlayerPowerTotal: " + Mathf.RoundToInt(heroes[0].GetCharacter().displayPower + heroes[2].GetCharacter().displayPower), Show());
        Do("press MenuManager/Menu_PvpVersus(Clone)/TeamSelect/m_StartGameButton");
        Assert.True(RunUntil(() => GameStateManager.GetGameState() == GameState.Battle && BattleManager.Instance() != null));
        Assert.True(BattleInitData.pvpID > 0);
        Assert.Equal(first, BattleInitData.pvpOpponentData.username);
        Assert.Equal(new[] { heroes[0].GetUnitID(), heroes[2].GetUnitID() }, BattleInitData.heroes.Select(c => c.unitID));
        Assert.Equal(3, BattleInitData.enemies[0].Length);
    }

    [Fact]
    public void Arena_PlacementPhase_MeetsTheFakeTeamWithoutNewOpponents_AndReopensItFree()
    {
        EnterVillage();
        SubMenu_PvpTeamSelect teamSelect = OpenArena();
        Assert.Equal(new[] { 4, 2 }, teamSelect.m_EnemyPanels.Where(p => p.gameObject.activeSelf).Select(p => p.m_ClassID));
        Assert.False(teamSelect.m_NewEnemyButtonFrame.activeSelf);

        int offered = BattleInitData.potentialOpponentsData[0].userID;
        // Opening the versus screen again meets the opponent on offer, free.
        long coins = CurrencyManager.getCurrency(CurrencyManager.CurrencyType.coins);
        for (int i = 0; i < 3; i++)
        {
            Do("call VillageManager CloseMenu Menu_PvpVersus");
            Do("wait 1");
            Do("press MenuManager/Menu_Pvp/fightButton");
            Assert.True(RunUntil(() => VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_PvpVersus), 5));
        }
        Assert.Equal(coins, CurrencyManager.getCurrency(CurrencyManager.CurrencyType.coins));
        Assert.Equal(offered, BattleInitData.potentialOpponentsData[0].userID);
        // Each opening is a new versus screen, with one avatar a side.
        Assert.Equal(2, Object.FindObjectOfType<SubMenu_PvpTeamSelect>().GetComponentsInChildren<PlayerAvatar>().Length);
    }

    [Fact]
    public void Tournament_TeamSelectCapsBothTeamsToTheTournament_AndStartsTheTournamentMatch()
    {
        EnterVillage();
        TournamentEvent tournament = TournamentEvent.FromStatic("tour_spring", null);
        tournament.expForRarity = new[] { 0 };
        ServerObj_Response opponent = Send(cb => BrawlManager.Instance.NewOpponent(cb));
        VillageManager.Instance.OpenMenu<menu_PvpVersusMenu>(VillageManager.MenuType.Menu_PvpVersus, menu => menu.teamSelect.Initialize(opponent, tournament));
        SubMenu_PvpTeamSelect teamSelect = Object.FindObjectOfType<SubMenu_PvpTeamSelect>();
        // No placement fakes in a tournament: the defender's own three heroes, at the exp cap.
        Assert.Equal(3, teamSelect.m_EnemyPanels.Count(p => p.gameObject.activeSelf));
        Assert.False(teamSelect.m_NewEnemyButtonFrame.activeSelf);

        MapHeroPanel[] heroes = ListPanels(teamSelect);
        heroes[1].ButtonTapped();
        Do("press MenuManager/Menu_PvpVersus(Clone)/TeamSelect/m_StartGameButton");
        Assert.True(RunUntil(() => GameStateManager.GetGameState() == GameState.Battle && BattleManager.Instance() != null));
        Assert.True(BattleInitData.tournament);
        Assert.Equal("Old Forest", BattleInitData.map.name);
        Assert.Equal(heroes[1].GetCharacter().classID, BattleInitData.heroes.Single().classID);
        Assert.All(BattleInitData.enemies[0], c => Assert.Equal(0, c.GetExperience()));
    }

    [Fact]
    public void J29_SideQuest_TeamIsAutoFilledToTheQuestPower_AndStarted()
    {
        EnterVillage();
        Do("press VillageManager/Bottom/ButtonQuests");
        Do("call menu_SideQuests ShowQuestList");
        Do("press MenuManager/Menu_SideQuests/questListGO/Quest1/button");
        menu_SideQuests menu = VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.Menu_SideQuests);
        submenu_sideQuestTeamSelect teamSelect = menu.teamSelectGO.GetComponent<submenu_sideQuestTeamSelect>();
        Assert.Equal(menu_SideQuests.ScreenState.teamSelect, menu.currentState);
        Character barbarian = BlitzHelper.currentUser.units.Values.Single(c => c.classID == 1);
        Character druid = BlitzHelper.currentUser.units.Values.Single(c => c.classID == 3);
        string shown = Show();
        Assert.Contains("TeamSelect/m_QuestTitleText: The Lost Caravan", shown);
        // The story cut at the last space within what its label holds (two lines of 30 characters).
        Assert.Contains("TeamSelect/m_StoryText: A merchant caravan vanished on the forest road. Find it...", shown);
        // The required Barbarian is placed at once; the two other slots wait.
        Assert.Contains("TeamSelect/m_PowerText: " + Mathf.RoundToInt(barbarian.displayPower), shown);
        Assert.False(teamSelect.m_PlayerUnits[3].gameObject.activeSelf);

        // Auto team: the required heroes, then the strongest others until the quest's power (150) is reached.
        Do("call submenu_sideQuestTeamSelect ButtonAutoTeam");
        int power = Mathf.RoundToInt(barbarian.displayPower) + Mathf.RoundToInt(druid.displayPower);
        Assert.Contains("TeamSelect/m_PowerText: " + power, Show());
        Assert.Contains("TeamSelect/m_SuccessRateText: 100%", Show());
        Assert.Equal(new[] { barbarian.unitID, druid.unitID }, teamSelect.GetHeroIDsForQuest());
        // The Druid taken out of the gaea slot (a tap selects it, the next clears it) is back in the list, to be placed again.
        Do("call submenu_sideQuestTeamSelect ButtonClearSlot 1");
        Do("call submenu_sideQuestTeamSelect ButtonClearSlot 1");
        MapHeroPanel druidTile = ListPanels(teamSelect).Single(p => p.GetUnitID() == druid.unitID);
        Assert.True(druidTile.gameObject.activeSelf);
        druidTile.ButtonTapped();
        Assert.Equal(new[] { barbarian.unitID, druid.unitID }, teamSelect.GetHeroIDsForQuest());
        // Start waits for a hero again once the slots are cleared, also after the team was built twice.
        Do("call submenu_sideQuestTeamSelect ButtonAutoTeam");
        Do("call submenu_sideQuestTeamSelect ClearSelectedUnits");
        Assert.StartsWith("press: no active", Host.Execute("press MenuManager/Menu_SideQuests/TeamSelect/m_StartGameButton"));
        Do("call submenu_sideQuestTeamSelect ButtonAutoTeam");

        Do("press MenuManager/Menu_SideQuests/TeamSelect/m_StartGameButton");
        Assert.True(RunUntil(() => menu.currentState == menu_SideQuests.ScreenState.main, 5));
        Assert.Contains("Menu_SideQuests/Frame0/m_QuestNameText: The Lost Caravan", Show());
        UserSideQuest quest = SideQuestManager.Instance.GetCachedUserSideQuests().Single();
        Assert.Equal(new[] { barbarian.unitID, druid.unitID }, quest.units);
        Assert.Equal(0, quest.complete);
    }

    private submenu_sideQuestTeamSelect OpenQuest1()
    {
        Do("press VillageManager/Bottom/ButtonQuests");
        Do("call menu_SideQuests ShowQuestList");
        Do("press MenuManager/Menu_SideQuests/questListGO/Quest1/button");
        return VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.Menu_SideQuests).teamSelectGO.GetComponent<submenu_sideQuestTeamSelect>();
    }

    // Heroes away on a quest, cached after a quest without a unit list: the arena marks them away, and the side quest
    // leaves its required Barbarian slot empty.
    [Fact]
    public void TeamSelects_MarkHeroesAwayOnAQuest_AndPlaceNoneInARequiredSlot()
    {
        EnterVillage();
        Dictionary<int, Character> units = BlitzHelper.currentUser.units;
        int barbarian = units.Values.Single(c => c.classID == 1).unitID;
        int druid = units.Values.Single(c => c.classID == 3).unitID;
        Assert.True(Send(cb => SideQuestManager.Instance.StartSideQuest(1, new List<int> { barbarian, druid }, ok => cb(new ServerObj_Response { success = ok }))).success);
        SideQuestManager.Instance.GetCachedUserSideQuests().Insert(0, new UserSideQuest { sideQuestID = 2 });

        Assert.True(ListPanels(OpenArena()).Single(p => p.GetUnitID() == barbarian).m_AwayOnQuest.activeSelf);
        Do("call VillageManager CloseMenu Menu_PvpVersus");
        Do("wait 1");
        submenu_sideQuestTeamSelect teamSelect = OpenQuest1();
        Assert.True(ListPanels(teamSelect).Single(p => p.GetUnitID() == barbarian).m_AwayOnQuest.activeSelf);
        Assert.Equal(submenu_sideQuestTeamSelect.INVALID_ID, teamSelect.m_SelectedUnits[0]);
    }

    // With two Barbarians owned, a cleared slot gives its own hero back to the list; a quest without requirements is
    // auto-filled with the strongest hero, which reaches its power (300).
    [Fact]
    public void SideQuest_AClearedSlotGivesItsOwnHeroBack_AndAutoTeamFillsAQuestWithoutRequirements()
    {
        EnterVillage();
        Dictionary<int, Character> units = BlitzHelper.currentUser.units;
        units[9001] = Character.FromCharacter(GSCharacter.ByID("barbarian"), 0, 1, 9001);
        submenu_sideQuestTeamSelect teamSelect = OpenQuest1();
        MapHeroPanel[] panels = ListPanels(teamSelect);
        MapHeroPanel other = panels.Single(p => p.m_ClassID == 1 && p.GetUnitID() != teamSelect.m_SelectedUnits[0]);
        panels.Single(p => p.m_ClassID == 3).ButtonTapped();
        other.ButtonTapped();
        Assert.Equal(other.GetUnitID(), teamSelect.m_SelectedUnits[2]);
        Do("call submenu_sideQuestTeamSelect ButtonClearSlot 2");
        Do("call submenu_sideQuestTeamSelect ButtonClearSlot 2");
        Assert.True(other.gameObject.activeSelf);
        Assert.False(panels.Single(p => p.GetUnitID() == teamSelect.m_SelectedUnits[0]).gameObject.activeSelf);

        DB.SideQuestDB.SideQuest errand = DB.SideQuestDB.GetSideQuestById(2);
        List<DB.SideQuestDB.SideQuestRequirements> reqs = errand.reqs;
        errand.reqs = null;
        teamSelect.Initialize(new UserSideQuest { sideQuestID = 2 });
        Do("call submenu_sideQuestTeamSelect ButtonAutoTeam");
        errand.reqs = reqs;
        Assert.Equal(units.Values.Max(c => c.displayPower), units[teamSelect.GetHeroIDsForQuest().Single()].displayPower);
    }

    [Fact]
    public void SideQuestRequirements_NeedTheirOwnHeroesNotAwayOnAQuest()
    {
        EnterVillage();
        Dictionary<int, Character> units = BlitzHelper.currentUser.units;
        int barbarian = units.Values.Single(c => c.classID == 1).unitID;
        int druid = units.Values.Single(c => c.classID == 3).unitID;
        Assert.True(menu_SideQuests.HasRequiredCharactersForTeamSelect(new UserSideQuest { sideQuestID = 1 }));
        Assert.False(menu_SideQuests.HasRequiredCharactersForTeamSelect(new UserSideQuest { sideQuestID = 2 }));

        Assert.True(Send(cb => SideQuestManager.Instance.StartSideQuest(1, new List<int> { barbarian, druid }, ok => cb(new ServerObj_Response { success = ok }))).success);
        // With the only Barbarian and gaea hero away, quest 1 can't be staffed any more.
        Assert.False(menu_SideQuests.HasRequiredCharactersForTeamSelect(new UserSideQuest { sideQuestID = 1 }));
    }
}
