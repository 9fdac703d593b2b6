using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using Xunit;

/// <summary>
/// Heroes and teams (J26-J33). Pets: a server pet row becomes a Pet with its stats, upgrade cost and sell price
/// from the GSProperties curves. The properties are picked so that the curves are easy to follow by hand:
/// power = 10 * (level - 1), upgrade total = (level - 1)^2 + (level - 1), sell = half the total plus an offset
/// that fades from 59 at level 1 to 0 at level 60.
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
            "{'id':'pet sell common offset','value':'59'}]");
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
        Assert.Null(Pet.FromServer(JsonConvert.DeserializeObject<Pet>("{'id':'dragon','level':1}")));
    }
}

/// <summary>
/// The hero and team screens in the running village. The new player is level 1 with three heroes; the fourth
/// slot unlocks at level 3 (GSLevelUnlock).
/// </summary>
public class HeroVillageTests : GameTest
{
    private void EnterVillage()
    {
        Start();
        Assert.True(RunUntilLoggedIn());
        Assert.True(RunUntil(() => BlitzHelper.startSceneRan));
        Do("call PostBattleClearManager EnterVillage");
        Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<menu_VillageMain>() != null && !LoadingManager.Instance.IsLoading()));
    }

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
        Assert.Contains("MapHeroWindows/m_FourthWindowLockText: TXT_SCRIPTS_HeroPicker_UnlocksAt\\nTXT_UI_Generic_Level 3", shown);

        MapHeroPanel[] heroes = UnityEngine.Object.FindObjectsOfType<MapHeroPanel>().Where(p => p.GetCharacter() != null).ToArray();
        Assert.Equal(3, heroes.Length);
        foreach (MapHeroPanel hero in heroes)
        {
            hero.ButtonTapped();
        }
        heroes[0].ButtonTapped();
        Assert.Contains("Menu_Map/heroPicker/m_UnitCountText: 2/4", Show());
        heroes[0].ButtonTapped();
        int power = Mathf.RoundToInt(heroes.Sum(h => h.GetCharacter().displayPower));
        shown = Show();
        Assert.Contains("Menu_Map/heroPicker/m_UnitCountText: 3/4", shown);
        Assert.Contains("Menu_Map/heroPicker/m_TeamPowerText: " + power, shown);
        Assert.True(VillageManager.Instance.m_MapHeroWindows.m_FourthWindowLockIcon.activeSelf);

        Do("call subMenu_HeroPicker ButtonFight");
        Assert.True(RunUntil(() => GameStateManager.GetGameState() == GameState.Battle && BattleManager.Instance() != null));
        Assert.Equal(heroes.Select(h => h.GetCharacter().unitID).OrderBy(x => x), BattleInitData.heroes.Select(c => c.unitID).OrderBy(x => x));
        Assert.Equal(GSBattleEnemy.GetBattleEnemies(101).Count, BattleInitData.enemies.Count);
    }
}
