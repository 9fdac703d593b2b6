using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Newtonsoft.Json;
using Xunit;

/// <summary>
/// Heroes and teams (J26-J33). Pets: a server pet row becomes a Pet with its stats, upgrade cost and sell price
/// from the GSProperties curves. The properties are picked so that the curves are easy to follow by hand:
/// power = 10 * (level - 1), upgrade total = (level - 1)^2 + (level - 1), sell = half the total plus an offset
/// that fades from 59 at level 1 to 0 at level 60. Rank-up: the popup's stat gains over the sample tables.
/// </summary>
public class HeroTests : TableTest
{
    private static void LoadPetTables()
    {
        GSProperties.LoadFromText("[" +
            "{'id':'power graph common exponent','value':'1'},{'id':'power graph common scale','value':'590'}," +
            "{'id':'power graph common offset','value':'0'},{'id':'power distribution pet fraction','value':'1'}," +
            "{'id':'pet power start fraction','value':'0'},{'id':'pet power fraction common stat count','value':'2'}," +
            "{'id':'pet power fraction common signature','value':'0'},{'id':'pet power fraction common primary','value':'0.6'}," +
            "{'id':'pet power fraction common secondary','value':'0.4'},{'id':'hp weight','value':'10'}," +
            "{'id':'pet upgrade common exponent','value':'2'},{'id':'pet upgrade common scale','value':'3540'}," +
            "{'id':'pet upgrade common offset','value':'1'},{'id':'pet sell upgrade total fraction','value':'0.5'}," +
            "{'id':'pet sell common offset','value':'59'},{'id':'power graph legendary exponent','value':'1'}," +
            "{'id':'power graph legendary scale','value':'1000'},{'id':'pet power fraction legendary stat count','value':'1'}," +
            "{'id':'pet power fraction legendary primary','value':'0.5'}]");
        GSPet.LoadFromText("[{'id':'wolf','itemID':401,'name':'Wolf','race':'beast','rarity':'Common','skill':'p1'}]");
    }

    [Theory]
    [InlineData(11, 60f, 400f, 22, 104f)]
    [InlineData(31, 180f, 1200f, 62, 494f)]
    public void J26_PetFromServer_HasItsStatsUpgradeCostAndSellPriceForItsLevel(int level, float attack, float health, int upgradeCost, float sellPrice)
    {
        LoadPetTables();
        Pet row = JsonConvert.DeserializeObject<Pet>("{'id':'wolf','petID':7,'unitID':0,'level':" + level +
            ",'primaryStat':'Attack','secondaryStat':'Health','tertiaryStat':'None'}");
        Pet pet = Pet.FromServer(row);

        Assert.Equal("Wolf", pet.name);
        Assert.Equal(new[] { PetStatType.Attack, PetStatType.Health }, pet.stats.ConvertAll(s => s.type));
        Assert.Equal(attack, pet.stats[0].amount, 2);
        Assert.Equal(health, pet.stats[1].amount, 2);
        Assert.Equal(upgradeCost, pet.upgradeCost);
        Assert.Equal(sellPrice, pet.sellPrice);
        // The most a legendary pet's primary stat reaches: its whole power at level 60.
        Assert.Equal(1000f, pet.stats[0].maxAmountForLegendaryPrimary, 2);
        Assert.Null(Pet.FromServer(JsonConvert.DeserializeObject<Pet>("{'id':'dragon','level':1}")));
    }

    private static string Text(Component popup, string name)
    {
        return popup.transform.Find(name).GetComponent<UnityEngine.UI.Text>().text;
    }

    // The rank-up popup is given the hero at its new rank: it shows the stats of the rank below, counts them up
    // one a step, then shows the gains (rank adds 10 levels and power; speed and defense don't depend on rank).
    [Theory]
    [InlineData(2)]
    [InlineData(5)]
    public void J31_RankUpgrade_CountsUpFromTheRankBelow_AndShowsWhatTheRankAdds(int rank)
    {
        Engine.Reset();
        foreach (string file in Directory.GetFiles(Path.Combine(System.AppContext.BaseDirectory, "data", "tables"), "*.json"))
        {
            System.Type row = typeof(Character).Assembly.GetTypes().FirstOrDefault(t => t.Name == Path.GetFileNameWithoutExtension(file) && typeof(GSStaticData).IsAssignableFrom(t));
            if (row != null)
            {
                typeof(GSStaticData<>).MakeGenericType(row).GetMethod("LoadFromText").Invoke(null, new object[] { File.ReadAllText(file) });
            }
        }
        Character hero = Character.FromCharacter(GSCharacter.ByID("barbarian"), 0, rank);
        Character below = Character.FromCharacter(GSCharacter.ByID("barbarian"), 0, rank - 1);
        new GameObject("VillageEffects", typeof(VillageEffects));
        subMenu_RankUpgrade popup = new GameObject("Popup").AddComponent<subMenu_RankUpgrade>();

        popup.Setup(hero);
        Assert.Equal(rank, hero.rank);
        Assert.Equal(((rank - 1) * 10).ToString(), Text(popup, "txtStats_curMaxLevel"));
        Assert.Equal(Mathf.RoundToInt(below.maxHP).ToString(), Text(popup, "txtStats_curHP"));
        Assert.Equal("", Text(popup, "txtStats_nextHP"));
        popup.StartStatsAnim();
        Engine.RunFor(1f);
        Assert.Equal((rank * 10).ToString(), Text(popup, "txtStats_curMaxLevel"));
        Assert.True(Engine.RunUntil(() => Text(popup, "txtStats_nextHP") != "", 300f));
        Assert.Equal("+10", Text(popup, "txtStats_nextMaxLevel"));
        Assert.Equal("+" + (Mathf.RoundToInt(hero.maxHP) - Mathf.RoundToInt(below.maxHP)), Text(popup, "txtStats_nextHP"));
        Assert.Equal("+" + (Mathf.RoundToInt(hero.displayPower) - Mathf.RoundToInt(below.displayPower)), Text(popup, "txtStats_nextPower"));
        Assert.Equal("+0", Text(popup, "txtStats_nextSpeed"));
        Assert.Equal("+0%", Text(popup, "txtStats_nextDef"));
        Assert.Equal(Mathf.RoundToInt(hero.maxHP).ToString(), Text(popup, "txtStats_curHP"));
        Engine.Reset();
    }

    // A copy is subscribed to the pet events, yet once nothing else holds it, it is collected.
    [Fact]
    public void CharacterCopy_IsCollectedOnceDropped()
    {
        GSCharacter.LoadFromText("[{'id':'c1'}]");
        System.WeakReference copy = DroppedCopy();
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        Assert.False(copy.IsAlive);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static System.WeakReference DroppedCopy()
    {
        return new System.WeakReference(Character.FromCharacter(GSCharacter.ByID("c1"), 0, 1, -1, null, 1f));
    }
}

/// <summary>
/// The hero and team screens in the running village. The new player is level 1 with four heroes (Barbarian,
/// Ivy Druid, Bear, Squire), 1000 coins and 10 Barbarian tokens, the first rank-up's cost; the fourth slot unlocks at
/// level 3 (GSLevelUnlock). Ranger (New) and Paladin (Limited Time) are the heroes the new-heroes strip offers.
/// A won battle's end shows the reward rows and the level-up popup; the skill box, which nothing opens, is started by
/// the host's call, and so is the avatar popup, whose picker the game lacks. The draft dungeon fights in the map's picker.
/// </summary>
public class HeroVillageTests : GameTest
{
    [Fact]
    public void J27_MapMission_HeroPickerFillsSlotsByTap_CountsTeamPower_LocksTheFourthSlot_AndStartsTheBattle()
    {
        EnterVillage();
        VillageManager.Instance.OpenMenu(VillageManager.MenuType.Menu_Map);
        Assert.True(RunUntil(() => VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_Map), 5));
        Do("call menu_Map ButtonMission 0");
        string shown = Show();
        Assert.Contains("Menu_Map/heroPicker/m_MissionNameText: The Ambush", shown);
        Assert.Contains("Menu_Map/heroPicker/m_UnitCountText: 0/4", shown);
        Assert.StartsWith("press: no active", Host.Execute("press MenuManager/Menu_Map/heroPicker/m_StartGameButton"));
        Assert.Contains("MapHeroWindows/m_FourthWindowLockText: TXT_SCRIPTS_HeroPicker_UnlocksAt\\nTXT_UI_Generic_Level 3", shown);

        MapHeroPanel[] heroes = UnityEngine.Object.FindObjectsOfType<MapHeroPanel>().Where(p => p.GetCharacter() != null).ToArray();
        Assert.Equal(4, heroes.Length);
        // The first hero dragged (released at once: over the first slot), the others pressed; the fourth slot is locked.
        heroes[0].ButtonDragStarted();
        Assert.Contains("Menu_Map/heroPicker/m_UnitCountText: 1/4", Show());
        Assert.Equal(heroes[0].GetCharacter().unitID, Field<int[]>(UnityEngine.Object.FindObjectOfType<subMenu_HeroPicker>(), "m_SelectedUnits")[0]);
        foreach (MapHeroPanel hero in heroes.Skip(1))
        {
            hero.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }
        Assert.Contains("Menu_Map/heroPicker/m_UnitCountText: 3/4", Show());
        heroes = heroes.Take(3).ToArray();
        heroes[0].ButtonTapped();
        Assert.Contains("Menu_Map/heroPicker/m_UnitCountText: 2/4", Show());
        heroes[0].ButtonTapped();
        int power = Mathf.RoundToInt(heroes.Sum(h => h.GetCharacter().displayPower));
        shown = Show();
        Assert.Contains("Menu_Map/heroPicker/m_UnitCountText: 3/4", shown);
        Assert.Contains("Menu_Map/heroPicker/m_TeamPowerText: " + power, shown);
        Assert.True(VillageManager.Instance.m_MapHeroWindows.m_FourthWindowLockIcon.activeSelf);

        Do("press MenuManager/Menu_Map/heroPicker/m_StartGameButton");
        Assert.True(RunUntil(() => GameStateManager.GetGameState() == GameState.Battle && BattleManager.Instance() != null));
        Assert.Equal(heroes.Select(h => h.GetCharacter().unitID).OrderBy(x => x), BattleInitData.heroes.Select(c => c.unitID).OrderBy(x => x));
        Assert.Equal(GSBattleEnemy.GetBattleEnemies(101).Count, BattleInitData.enemies.Count);
    }

    [Fact]
    public void J27_DiceEvent_ATappedDieRollsAHeroOfTheServersChoiceIntoTheFirstFreeSlot_AndIsSpent()
    {
        EnterVillage();
        Assert.NotNull(DiceEvent.currentEvent);
        VillageManager.Instance.OpenMenu(VillageManager.MenuType.Menu_Map);
        Do("wait 1");
        Do("call menu_Map ButtonMission 0");
        MapHeroPanel whiteDie = UnityEngine.Object.FindObjectsOfType<MapHeroPanel>().Single(p => p.IsItem() && p.GetItemID() == subMenu_HeroPicker.WHITE_DICE_ID);
        Assert.Equal(2, whiteDie.GetItemCount());
        whiteDie.ButtonTapped();
        subMenu_HeroPicker picker = UnityEngine.Object.FindObjectOfType<subMenu_HeroPicker>();
        Assert.True(RunUntil(() => Field<int[]>(picker, "m_SelectedUnits")[0] > 0, 5));
        Assert.Contains(Field<int[]>(picker, "m_SelectedUnits")[0], BlitzHelper.currentUser.units.Keys);
        Assert.Equal(1, whiteDie.GetItemCount());
        Do("wait 1");
        Assert.Contains("Menu_Map/heroPicker/m_UnitCountText: 1/4", Show());
    }

    [Fact]
    public void J27_ChallengeEvent_ItsFightOpensThePickerForItsNextBattle_AndStartsIt()
    {
        EnterVillage();
        Do("call TrackingBadgeList BadgeClicked s_challenge");
        Do("wait 1");
        Do("press MenuManager/Menu_EventChallenge(Clone)/m_ActionButton");
        Do("wait 1");
        int power = Mathf.RoundToInt(GSBattleEnemy.GetBattleEnemies(107).Values.Sum(w => w.Sum(c => Mathf.RoundToInt(c.displayPower))));
        Assert.Contains("Menu_Map/heroPicker/m_EnemyPowerText: " + power, Show());
        UnityEngine.Object.FindObjectsOfType<MapHeroPanel>().First(p => p.GetCharacter() != null).ButtonTapped();
        Do("press MenuManager/Menu_Map/heroPicker/m_StartGameButton");
        Assert.True(RunUntil(() => GameStateManager.GetGameState() == GameState.Battle && BattleManager.Instance() != null));
        Assert.Equal(107, BattleInitData.GetBattleID());
    }

    // The draft dungeon's fight opens the picker with the drafted heroes (no dice); a battle with one of them drafts the
    // three others in battle, into the team.
    [Fact]
    public void J27_DraftDungeon_ItsFightOpensThePickerWithTheDraft_AndTheBattleDraftsTheRest()
    {
        EnterVillage();
        Do("press VillageManager/Bottom/ButtonDraftDungeon");
        Do("press MenuManager/Menu_DraftDungeon/m_FightButton");
        Do("wait 1");
        Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<MapHeroPanel>().Count(p => p.GetCharacter() != null && !p.IsItem()));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<MapHeroPanel>().Where(p => p.IsItem()));
        Do("press MenuManager/Menu_Map/heroPicker/m_ScrollRect/Content/MapHeroPanel(Clone)");
        Do("press MenuManager/Menu_Map/heroPicker/m_StartGameButton");
        Assert.True(RunUntil(() => BattleManager.Instance() != null && BattleUIManager.Instance().draftDungeonMenu.isActiveAndEnabled));
        Assert.Equal(GameMode.DraftDungeon, BattleInitData.gameMode);
        for (int i = 0; i < 3; i++)
        {
            Assert.True(RunUntil(() => BattleUIManager.Instance().draftDungeonMenu.isActiveAndEnabled, 5));
            Do("call DraftDungeonBattleMenu Pick 0");
        }
        Assert.True(RunUntil(() => BattleManager.Instance().characterManager.heroes.Count == 4, 5));
    }

    // The draft dungeon's picker after the arena challenge's locks the fourth slot again below its level; a drafted hero the
    // player doesn't own takes no slot and stays listed.
    [Fact]
    public void J27_DraftDungeon_AfterTheArenaChallenge_LocksTheFourthSlot_AndLeavesAnUnownedDraftedHeroListed()
    {
        EnterVillage();
        Do("call TrackingBadgeList BadgeClicked s_arena");
        Do("wait 1");
        Do("press MenuManager/Menu_EventArenaChallenge(Clone)/m_ActionButton");
        Assert.True(RunUntil(() => VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_Map), 5));
        Assert.False(VillageManager.Instance.m_MapHeroWindows.m_FourthWindowLockIcon.activeSelf);
        Do("call VillageManager CloseMenu Menu_Map");
        Do("wait 1");
        Field<DungeonInfo>(Singleton<DraftDungeonManager>.Instance, "m_DungeonInfo").draft.Insert(0, new Newtonsoft.Json.Linq.JObject { { "unitID", 9001 }, { "characterID", "ranger" } });
        Do("press VillageManager/Bottom/ButtonDraftDungeon");
        Do("press MenuManager/Menu_DraftDungeon/m_FightButton");
        Do("wait 1");
        Assert.True(VillageManager.Instance.m_MapHeroWindows.m_FourthWindowLockIcon.activeSelf);
        MapHeroPanel ranger = UnityEngine.Object.FindObjectsOfType<MapHeroPanel>().Single(p => p.GetUnitID() == 9001);
        ranger.ButtonTapped();
        Assert.Equal(-1, Field<int[]>(UnityEngine.Object.FindObjectOfType<subMenu_HeroPicker>(), "m_SelectedUnits")[0]);
        Assert.True(ranger.gameObject.activeSelf);
    }

    // While the slot tutorial locks the picker, a hero dropped outside the first slot goes back to the list and the drag ends.
    [Fact]
    public void J27_TutorialLock_AHeroDroppedOutsideTheFirstSlotGoesBackToTheList()
    {
        EnterVillage();
        VillageManager.Instance.OpenMenu(VillageManager.MenuType.Menu_Map);
        Do("wait 1");
        Do("call menu_Map ButtonMission 0");
        subMenu_HeroPicker picker = UnityEngine.Object.FindObjectOfType<subMenu_HeroPicker>();
        picker.SetTutorialLock();
        MapHeroPanel hero = UnityEngine.Object.FindObjectsOfType<MapHeroPanel>().First(p => p.GetCharacter() != null);
        Input.mousePosition = new Vector3(-10f, -10f, 0f);
        try
        {
            hero.ButtonDragStarted();
        }
        finally
        {
            Input.mousePosition = Vector3.zero;
        }
        Assert.True(hero.gameObject.activeSelf);
        Assert.Equal(-1, Field<int>(picker, "m_DraggingUnitIndex"));
    }

    [Fact]
    public void J27_ArenaChallengeEvent_ItsFightOpensThePickerForTheOpponentOnOffer_AndStartsTheMatch()
    {
        EnterVillage();
        Do("call TrackingBadgeList BadgeClicked s_arena");
        Do("wait 1");
        Do("press MenuManager/Menu_EventArenaChallenge(Clone)/m_ActionButton");
        Assert.True(RunUntil(() => VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_Map), 5));
        Do("wait 1");
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<MapHeroPanel>().Where(p => p.IsItem()));
        UnityEngine.Object.FindObjectsOfType<MapHeroPanel>().First(p => p.GetCharacter() != null).ButtonTapped();
        Do("press MenuManager/Menu_Map/heroPicker/m_StartGameButton");
        Assert.True(RunUntil(() => GameStateManager.GetGameState() == GameState.Battle && BattleManager.Instance() != null));
        Assert.True(BattleInitData.pvpID > 0);
    }

    [Fact]
    public void J30_HeroGrid_OpensTheNewHeroesStripOnce_WithTheUnseenHeroesNotOwned()
    {
        EnterVillage();
        VillageManager.Instance.OpenMenu(VillageManager.MenuType.Menu_HeroCollection);
        Do("wait 1");
        const string Strip = "MenuManager/Menu_HeroCollection/m_HeroGrid/m_NewHeroes/Viewport/Content/listItem_Character(Clone)/m_NameText: ";
        string shown = Show();
        Assert.Contains(Strip + "Ranger Ranger", shown);
        Assert.Contains(Strip + "Paladin Paladin", shown);
        Assert.DoesNotContain(Strip + "Bear", shown);
        listItem_Character[] tiles = UnityEngine.Object.FindObjectsOfType<listItem_Character>();
        Assert.Equal(new[] { true, false }, tiles.Select(t => t.m_NewBanner.activeSelf));
        Assert.Equal(new[] { false, true }, tiles.Select(t => t.m_LimitedTimeBanner.activeSelf));

        tiles[0].ButtonTapped();
        Assert.True(RunUntil(() => VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_HeroInfo), 5));
        Assert.Contains("MenuManager/Menu_HeroInfo/m_NameText: Ranger Ranger", Show());
        VillageManager.Instance.CloseMenu(VillageManager.MenuType.Menu_HeroInfo);
        VillageManager.Instance.CloseMenu(VillageManager.MenuType.Menu_HeroCollection);
        Do("wait 1");
        VillageManager.Instance.OpenMenu(VillageManager.MenuType.Menu_HeroCollection);
        Do("wait 1");
        Assert.False(VillageManager.Instance.GetMenu<menu_HeroCollections>(VillageManager.MenuType.Menu_HeroCollection).m_HeroGrid.m_NewHeroes.gameObject.activeSelf);
    }

    [Fact]
    public void J31_RankUp_PaysTheCost_AndCountsTheHerosStatsUpToItsNewRank()
    {
        EnterVillage();
        VillageManager.Instance.OpenMenu(VillageManager.MenuType.Menu_HeroCollection);
        Do("wait 1");
        Assert.Contains("MenuManager/Menu_HeroCollection/m_RankupCostText: 10/10 500", Show());
        Character barbarian = BlitzHelper.currentUser.GetUnitByClassID(1);
        int hp = Mathf.RoundToInt(barbarian.maxHP);

        Do("press MenuManager/Menu_HeroCollection/m_ButtonRankup");
        Assert.True(RunUntil(() => barbarian.rank == 2, 5));
        Assert.Equal(500, BlitzHelper.currentUser.currency[2]);
        Assert.Equal(0, BlitzHelper.currentUser.items[201]);
        Transform popup = UnityEngine.Object.FindObjectOfType<subMenu_RankUpgrade>().transform;
        Assert.True(RunUntil(() => popup.Find("txtStats_nextHP").GetComponent<UnityEngine.UI.Text>().text != "", 90));
        string shown = Show();
        Assert.Contains("RankupCamera(Clone)/m_RankupPopup/txtStats_curMaxLevel: 20", shown);
        Assert.Contains("RankupCamera(Clone)/m_RankupPopup/txtStats_curHP: " + Mathf.RoundToInt(barbarian.maxHP), shown);
        Assert.Contains("RankupCamera(Clone)/m_RankupPopup/txtStats_nextHP: +" + (Mathf.RoundToInt(barbarian.maxHP) - hp), shown);
        Assert.Contains("MenuManager/Menu_HeroCollection/m_RankupCostText: 0/20 1000", shown);
        // The server refuses the next rank without its tokens.
        ServerObjects.ServerObj_Response refused = null;
        ServerManager.Instance.SendMSG_rankUpUnit(barbarian.unitID, response => refused = response);
        Assert.True(RunUntil(() => refused != null, 5));
        Assert.False(refused.success);
        Do("call RankupCameraController ButtonClose");
        Do("wait 1");
        Assert.Null(UnityEngine.Object.FindObjectOfType<RankupCameraController>());
    }

    // A won map battle: its end lists a row per hero with its gain (the Barbarian's 60 exp and the battle's 50 reach level
    // 2), then the Barbarian's level-up popup; its okay counts the stats up to the new ones and shows the top banner; then the village.
    [Fact]
    public void J32_J33_WonBattle_ShowsARowPerHeroWithItsGain_ThenTheLevelUpPopup_BeforeTheVillage()
    {
        EnterVillage();
        VillageManager.Instance.OpenMenu(VillageManager.MenuType.Menu_Map);
        Do("wait 1");
        Do("call menu_Map ButtonMission 0");
        // The Barbarian first, so that it is in the team whatever order the tiles are found in.
        foreach (MapHeroPanel hero in UnityEngine.Object.FindObjectsOfType<MapHeroPanel>().Where(p => p.GetCharacter() != null).OrderBy(p => p.GetCharacter().classID != 1))
        {
            hero.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }
        Do("press MenuManager/Menu_Map/heroPicker/m_StartGameButton");
        Assert.True(RunUntil(() => BattleManager.Instance() != null, 60));
        Do("wait 5");
        Do("press BattleUI/BattleOptions/AutoBattle");
        Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<submenu_LevelUp>() != null, 300));
        Do("wait 1");
        string shown = Show();
        const string Row = "BattleUI/BattleOverPanel/HeroRows/listItem_RewardUnit(Clone)/m_TxtLvl: TXT_SCRIPTS_Generic_LV ";
        Assert.Equal(new[] { "1", "1", "2" }, shown.Split('\n').Where(l => l.StartsWith(Row)).Select(l => l.Substring(Row.Length, 1)).OrderBy(x => x));
        Assert.Contains("BattleUI/LevelUpPopup/heroNameText: <b>Barbarian Barbarian</b> (POWER_RANK_NAME 1)", shown);
        // The popup shows the Barbarian as the battle's reply left it: the row's level and power.
        int power = Mathf.RoundToInt(BlitzHelper.currentUser.GetUnitByClassID(1).displayPower);
        Assert.Contains("HeroRows/listItem_RewardUnit(Clone)/m_HeroPower: " + power, shown);
        Assert.Contains("BattleUI/LevelUpPopup/power/m_NewAmount: " + power, shown);
        Assert.Contains("BattleUI/LevelUpPopup/heroClassText: <b>HEROES_LEVEL_NAME 2</b>", shown);

        Do("press BattleUI/LevelUpPopup/Okay");
        Do("wait 3");
        shown = Show();
        Assert.Contains("BattleUI/LevelUpPopup/power/m_Amount: " + power, shown);
        Assert.Contains("GenericPopupController/m_TopBanner/m_Description: LEVEL_UP_POP_UP_DESC_T_1", shown);
        Do("press BattleUI/LevelUpPopup/Close");
        Do("press BattleUI/BattleOverPanel/Continue");
        Assert.True(RunUntil(() => VillageManager.Instance != null && VillageManager.Instance.IsReady(), 60));
    }

    // The avatar popup (whose picker the game lacks) and a summoner skill's panel, started by the host's call: the
    // popup opens over its slot and follows it, the panel shows the skill.
    [Fact]
    public void J33_AvatarPopupAndSkillBox_ShowTheHero()
    {
        EnterVillage();
        Character barbarian = BlitzHelper.currentUser.GetUnitByClassID(1);
        Do("call GameObject@VillageManager/SelectedAvatar SetActive true");
        Do("call listItem_SelectedAvatar Setup VillageManager/AvatarSlot " + barbarian.unitID);
        Transform slot = UnityEngine.Object.FindObjectOfType<listItem_Avatar>().transform;
        slot.position = new Vector3(40f, 10f, 0f);
        Do("wait 1");
        Assert.Equal(slot.position, UnityEngine.Object.FindObjectOfType<listItem_SelectedAvatar>().transform.position);

        Do("call SummonerSkillBox Setup " + barbarian.unitID + ":0");
        Assert.Contains("VillageManager/SummonerSkillBox/m_TxtSkillName: " + barbarian.skills[0].localizedDisplayName.ToUpper(), Show());
    }

    [Fact]
    public void Summon_GivesAHeroTheUserLacks_AndPiecesOfAHeroTheUserOwns()
    {
        EnterVillage();
        VillageManager.Instance.OpenMenu(VillageManager.MenuType.Menu_HeroSummoner);
        Do("wait 1");
        menu_HeroSummoner summoner = VillageManager.Instance.GetMenu<menu_HeroSummoner>(VillageManager.MenuType.Menu_HeroSummoner);
        summoner.SummonHero(Character.FromCharacter(GSCharacter.ByID("ranger"), 0, 1), 5, "test");
        Assert.True(RunUntil(() => BlitzHelper.currentUser.GetUnitByClassID(7) != null, 5));
        Assert.Contains("MenuManager/Menu_HeroSummoner/m_SummonedHeroText: Ranger Ranger", Show());
        Assert.False(BlitzHelper.currentUser.items.ContainsKey(207));

        summoner.SummonHero(Character.FromCharacter(GSCharacter.ByID("ranger"), 0, 1), 5, "test");
        Assert.True(RunUntil(() => BlitzHelper.currentUser.items.ContainsKey(207), 5));
        Assert.Equal(5, BlitzHelper.currentUser.items[207]);
        Assert.Equal(5, BlitzHelper.currentUser.units.Count);
    }
}
