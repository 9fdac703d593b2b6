/*
 * Sets up a test battle from UI choices. Setup fills the nine hero dropdowns, the area and battle
 * dropdowns and the full AI toggle, restores each last choice from PlayerPrefs and saves every
 * later change back. StartFight copies the chosen heroes, enemies, map and battle into the static
 * BattleInitData fields, asks PreBattleClearManager to enter the battle, and waits for the battle
 * to exist before resetting the time scale. Setup must run before anything else, because it builds
 * the team lists that FillCharacterSelect and StartFight read.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class menu_BattleTester : MonoBehaviour
{
    public listItem_BattleTesterHeroSelect playerTeam1;
    public listItem_BattleTesterHeroSelect playerTeam2;
    public listItem_BattleTesterHeroSelect playerTeam3;
    public listItem_BattleTesterHeroSelect playerTeam4;
    public listItem_BattleTesterHeroSelect enemyTeam1;
    public listItem_BattleTesterHeroSelect enemyTeam2;
    public listItem_BattleTesterHeroSelect enemyTeam3;
    public listItem_BattleTesterHeroSelect enemyTeam4;
    public listItem_BattleTesterHeroSelect enemyTeam5;
    public submenu_BattleTesterHeroInfo heroInfo;

    public Dropdown areaDropdown;
    public Dropdown battleDropdown;
    public Toggle fullAIToggle;

    /// <summary>
    /// Built in Setup from the inspector slots; FillCharacterSelect numbers player slots 0 to 3 and
    /// enemy slots 4 to 8, in that order.
    /// </summary>
    private List<listItem_BattleTesterHeroSelect> playerTeamSelect;
    private List<listItem_BattleTesterHeroSelect> enemyTeamSelect;

    public void Setup()
    {
        // setup lists
        playerTeamSelect = new List<listItem_BattleTesterHeroSelect>() { playerTeam1, playerTeam2, playerTeam3, playerTeam4 };
        enemyTeamSelect = new List<listItem_BattleTesterHeroSelect>() { enemyTeam1, enemyTeam2, enemyTeam3, enemyTeam4, enemyTeam5 };

        // fill all dropdowns
        bool sortedAlphabetically = false;
        if (PlayerPrefs.HasKey("BattleTesterCharacterSortedAlphabetically"))
        {
            sortedAlphabetically = PlayerPrefs.GetInt("BattleTesterCharacterSortedAlphabetically") == 1;
        }
        FillCharacterSelect(sortedAlphabetically);
        areaDropdown.ClearOptions();
        areaDropdown.AddOptions(DB.MapDB.getAllMaps().Values.Select(x => new Dropdown.OptionData(x.name)).ToList());
        // The saved index is applied before the listener is added, so restoring it does not write
        // it back to PlayerPrefs.
        if (PlayerPrefs.HasKey("BattleTesterAreaIndex"))
        {
            areaDropdown.value = PlayerPrefs.GetInt("BattleTesterAreaIndex");
        }
        areaDropdown.onValueChanged.AddListener(val => { PlayerPrefs.SetInt("BattleTesterAreaIndex", val); });

        battleDropdown.ClearOptions();
        // Index 0 is always Custom, so each battle sits one place after its position in
        // GetAllBattles; StartFight subtracts 1 to map back, e.g. dropdown value 3 picks list
        // index 2.
        battleDropdown.AddOptions(new List<string>() { "Custom" });
        battleDropdown.AddOptions(DB.BattleDB.GetAllBattles().Values.Select(x => new Dropdown.OptionData(x.ID + " - " + x.localizedDisplayName)).ToList());
        if (PlayerPrefs.HasKey("BattleTesterBattleIndex"))
        {
            battleDropdown.value = PlayerPrefs.GetInt("BattleTesterBattleIndex");
        }
        // Enemy slots can be edited only for Custom, since a listed battle supplies its own
        // enemies.
        battleDropdown.onValueChanged.AddListener(val =>
        {
            PlayerPrefs.SetInt("BattleTesterBattleIndex", val);
            foreach (var item in enemyTeamSelect)
            {
                item.dropdown.interactable = val == 0;
            }
        });
        // Applies the same rule once for the restored value, because that value was set before the
        // listener existed.
        foreach (var item in enemyTeamSelect)
        {
            item.dropdown.interactable = battleDropdown.value == 0;
        }

        // toggle full ai
        fullAIToggle.isOn = false;
        if (PlayerPrefs.HasKey("BattleTesterFullAI"))
        {
            fullAIToggle.isOn = PlayerPrefs.GetInt("BattleTesterFullAI") == 1;
        }
        fullAIToggle.onValueChanged.AddListener(on => { PlayerPrefs.SetInt("BattleTesterFullAI", on ? 1 : 0); });

        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Every slot gets the same entry list: entry 0 is None with a null character, then each
    /// character that has a resourceName, in data order or sorted by display name plus name.
    /// </summary>
    private void FillCharacterSelect(bool sortedAlphabetically = false)
    {
        List<listItem_BattleTesterHeroSelect> heroSelect = new List<listItem_BattleTesterHeroSelect>(playerTeamSelect);
        heroSelect.AddRange(enemyTeamSelect);
        List<listItem_BattleTesterHeroSelect.Entry> characters = new List<listItem_BattleTesterHeroSelect.Entry>(GSStaticData<GSCharacter>.data.Count + 1);
        characters.Add(new listItem_BattleTesterHeroSelect.Entry(new Dropdown.OptionData("None"), null));
        List<GSCharacter> sortedCharacters = GSStaticData<GSCharacter>.data.Values.Where((GSCharacter x) => !string.IsNullOrEmpty(x.resourceName)).ToList();
        if (sortedAlphabetically)
        {
            sortedCharacters = sortedCharacters.OrderBy(c => c.localizedDisplayName + " " + c.localizedName ).ToList();
        }
        foreach (GSCharacter character in sortedCharacters)
        {
            characters.Add(new listItem_BattleTesterHeroSelect.Entry(new Dropdown.OptionData(character.localizedDisplayName + " " + character.localizedName + " (" + character.id + ")"), character));
        }
        for (int i = 0; i < heroSelect.Count; i++)
        {
            var item = heroSelect[i];
            // Choosing a hero in any slot shows it in heroInfo together with the slot that chose
            // it.
            item.Setup(i, characters, (Character c, listItem_BattleTesterHeroSelect listItem) => { heroInfo.Setup(c, listItem); });
        }
    }

    private void OnHeroSelected(Character c)
    {
        
    }

    public void FightPressed()
    {
        StartCoroutine(StartFight());
    }

    /// <summary>
    /// Waits for the loading fade to finish, so the battle data is set up behind the loading
    /// screen.
    /// </summary>
    private IEnumerator StartFight()
    {
        // setup data
        Singleton<LoadingManager>.Instance.ShowBigLoad();
        while (Singleton<LoadingManager>.Instance.isFading)
        {
            yield return null;
        }

        // setup enemies
        DB.BattleDB.BattleDBItem battle = null;
        // The map is looked up by the area caption text, not by the dropdown index.
        DB.MapDB.MapItem map = DB.MapDB.getMap(areaDropdown.captionText.text);
        if (battleDropdown.value == 0)
        {
            // Custom gives a single enemy wave made of the filled slots; None slots are skipped,
            // so three filled slots out of five give a wave of three.
            BattleInitData.enemies = new List<Character[]>() { enemyTeamSelect.Select(x => x.character).Where(x => x != null).ToArray() };
        }
        else
        {
            battle = DB.BattleDB.GetAllBattles().Values.ToList()[battleDropdown.value - 1];
            // A listed battle takes its waves from GSBattleEnemy, one array per group it returns.
            BattleInitData.enemies = GSBattleEnemy.GetBattleEnemies(battle.ID).Values.Select(x => x.ToArray()).ToList();
        }

        if(map == null)
        {
            yield break;
        }

        // setup map
        BattleInitData.map = map;
        // Custom fights use battle ID -10 and the upper-cased village arena text for both level
        // and area name; a listed battle falls back to that text for the area only when its zone
        // is not in s_BattleZones.
        BattleInitData.SetBattleID(battle != null ? battle.ID : -10);
        BattleInitData.levelName = battle != null ? battle.localizedDisplayName : ScriptLocalization.TXT_UI_Village_Arena.ToUpper();
        BattleInitData.areaName = battle != null && DB.BattleDB.s_BattleZones.ContainsKey(battle.zoneID) ? DB.BattleDB.s_BattleZones[battle.zoneID].localizedName : ScriptLocalization.TXT_UI_Village_Arena.ToUpper();

        // setup player
        BattleInitData.heroes = playerTeamSelect.Select(x => x.character).Where(x => x != null).ToList();

        // setup battle params
        BattleInitData.isBattleTest = true;
        BattleInitData.fullAIOverride = fullAIToggle.isOn;

        Singleton<PreBattleClearManager>.Instance.EnterBattle();

        // Polls once per frame until the game state is Battle and a BattleManager exists, and only
        // then sets the base time scale to 1.
        while (GameStateManager.GetGameState() != GameState.Battle || BattleManager.Instance() == null)
        {
            yield return null;
        }
        Core.TimeScaleManager.SetBaseTimeScale(1);
    }

    public void DevStartButton()
    {
        SceneManager.LoadScene("real_start_scene");
    }

    /// <summary>
    /// Rebuilds the options of every slot and saves the order so the next Setup uses it.
    /// </summary>
    public void SortAlphabetically()
    {
        FillCharacterSelect(true);
        PlayerPrefs.SetInt("BattleTesterCharacterSortedAlphabetically", 1);
    }

    public void SortInDataOrder()
    {
        FillCharacterSelect(false);
        PlayerPrefs.SetInt("BattleTesterCharacterSortedAlphabetically", 0);
    }
}
