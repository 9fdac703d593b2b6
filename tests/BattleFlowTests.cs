/*
 * Drives the battle flow from end to end through the test host. Most tests begin with StartTester,
 * make choices with typed and pressed UI commands, then step frames with RunUntil until the
 * expected BattleManager state comes. Fight makes the tester choices, seeds Random just before the
 * Fight press and waits for the first skill-selection state. Kill then waits for
 * ACTION_IN_PROGRESS before it damages units, and Tap sends a unit's name to
 * BattleManager.charClicked. BattleManager, BattleInitData, PlayerPrefs and the scene list are
 * static and shared, so each helper reads them fresh at the moment of the check.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using State = BattleManager.BattleState;

/// <summary>
/// The battle jobs (J17-J25), one a job, from the battle tester scene as the example host starts it: choices made
/// with type and press, the fight through PreBattleClear into the battle scene, turns, waves and the end back in
/// the tester. Rolls are seeded; where an outcome must not hang on them, a test ends a wave or a team itself.
/// </summary>
public class BattleFlowTests : GameTest
{
    /// <summary>
    /// Path prefix of the tester's controls. A type command adds a control name and then text that
    /// the wanted option's caption carries: hero captions end with "(bear)" and battle captions
    /// start with "107 - ", hence "Battle 107 -".
    /// </summary>
    private const string Tester = "Canvas/BattleTester/";

    /// <summary>
    /// Read fresh on every use and may be null before the battle scene exists, which is why the
    /// RunUntil conditions test it for null first.
    /// </summary>
    private static BattleManager Battle
    {
        get { return BattleManager.Instance(); }
    }

    private static State Now
    {
        get { return BattleManager.GetCurrentState(); }
    }

    /// <summary>
    /// Found by type on every read, so after a battle it picks up the tester that the new
    /// BattleTester scene brings, and it is null while there is none.
    /// </summary>
    private static menu_BattleTester Menu
    {
        get { return Object.FindObjectOfType<menu_BattleTester>(); }
    }

    private void StartTester()
    {
        // The order matters: the host stops before the static game and battle state are reset, and
        // it starts on the tester scene only after that.
        Host.Stop();
        StartSceneManager.RestartGame();
        BattleRuleTests.ResetBattleState();
        Host.Start("TestBattleSetup");
        // The scene list is cleared and given the current scene, so later checks see only what
        // loads from here on, e.g. "TestBattleSetup" then "PreBattleClear" in J17.
        Scenes.Clear();
        Scenes.Add(Scene);
        // With no limit given, RunUntil uses its own default; a false result means the tester
        // never became active.
        Assert.True(RunUntil(() => Menu != null && Menu.gameObject.activeInHierarchy));
    }

    /// <summary>Chooses the heroes, the area and the listed battle, and fights; returns when the first turn is chosen.</summary>
    private void Fight(string battle, string area, bool fullAI, params string[] heroes)
    {
        // Slots are numbered from 1, so heroes[0] goes to Hero1 and heroes[1] to Hero2.
        for (int i = 0; i < heroes.Length; i++)
        {
            Do("type " + Tester + "Hero" + (i + 1) + " (" + heroes[i] + ")");
        }
        Do("type " + Tester + "Area " + area);
        Do("type " + Tester + "Battle " + battle + " -");
        if (fullAI)
        {
            Do("press " + Tester + "FullAI");
        }
        // Seeded right before the press, so each run draws the same rolls from the battle's start
        // onward.
        Random.InitState(11);
        Do("press " + Tester + "Fight");
        // The first turn may fall to either side, so both selection states end the wait, within a
        // limit of 60.
        Assert.True(RunUntil(() => Battle != null && (Now == State.CPU_SKILL_SELECTION || Now == State.PLAYER_SKILL_SELECTION), 60));
    }

    /// <summary>
    /// Index 0 is the first wave; ToList takes a copy now, so later changes to the dictionary don't
    /// show in the list.
    /// </summary>
    private static List<BattleCharacter> Wave(int wave)
    {
        return Battle.characterManager.enemies[wave].Values.ToList();
    }

    private static List<BattleCharacter> Heroes()
    {
        return Battle.characterManager.heroes.Values.ToList();
    }

    /// <summary>Kills the units during an action, so that the turn's end resolves their deaths.</summary>
    private void Kill(IEnumerable<BattleCharacter> units)
    {
        // Fails unless an action starts within 30, so a caller must let a turn act, e.g. with full
        // AI or auto battle on, before calling this.
        Assert.True(RunUntil(() => Now == State.ACTION_IN_PROGRESS, 30));
        foreach (BattleCharacter unit in units)
        {
            // Each unit is its own damage source, and the amount is its current hp.
            unit.ApplyDamage(unit, unit.character.hp, true, "");
        }
    }

    /// <summary>A tap on a unit, by its object's name, as the host's call does.</summary>
    private static void Tap(BattleCharacter unit)
    {
        // The name goes in quotes as a single argument to the call command.
        Do("call BattleManager charClicked \"" + unit.name + "\"");
    }

    private static BattleCharacter Active
    {
        // Whoever's turn it is now; read right after Fight, it is the unit whose turn came first.
        get { return BattleManager.GetActiveCharacter(); }
    }

    [Fact]
    public void J17_BattleTester_SetsUpItsChoicesFromTheTables_SavesThem_AndFightOpensTheBattle()
    {
        StartTester();
        // Area options must be the map table's names in its order, and battle options a leading
        // "Custom" then one "ID - name" per battle.
        Assert.Equal(DB.MapDB.getAllMaps().Values.Select(m => m.name), Menu.areaDropdown.options.Select(o => o.text));
        Assert.Equal(new[] { "Custom" }.Concat(DB.BattleDB.GetAllBattles().Values.Select(b => b.ID + " - " + b.localizedDisplayName)),
            Menu.battleDropdown.options.Select(o => o.text));
        // Both a hero slot and an enemy slot start on "None".
        Assert.All(new[] { "Hero1", "Enemy5" }, slot => Assert.Equal("None", Menu.transform.Find(slot).GetComponent<Dropdown>().captionText.text));

        Do("type " + Tester + "Hero1 (bear)");
        Do("type " + Tester + "Battle 107 -");
        Do("press " + Tester + "FullAI");
        Dropdown hero1 = Menu.playerTeam1.dropdown;
        // Each choice is saved as it is made: Hero1's value goes under key index 0, the battle
        // under its dropdown index, and full AI as 1.
        Assert.Equal(hero1.value, PlayerPrefs.GetInt("BattleTesterHero0"));
        Assert.EndsWith("(bear)", hero1.options[hero1.value].text);
        Assert.Equal(Menu.battleDropdown.value, PlayerPrefs.GetInt("BattleTesterBattleIndex"));
        Assert.Equal(1, PlayerPrefs.GetInt("BattleTesterFullAI"));
        // With a listed battle chosen rather than Custom, the enemy slot can't be changed.
        Assert.False(Menu.enemyTeam1.dropdown.interactable);

        Do("press " + Tester + "Fight");
        Assert.True(RunUntil(() => Battle != null && Battle.loadingComplete));
        // The battle scene comes from its bundle, loaded additively.
        Assert.Equal(new[] { "TestBattleSetup", "PreBattleClear" }, Scenes);
        // The tester hands its choices over in BattleInitData's statics: the test and full-AI
        // flags, the hero ids and battle 107.
        Assert.True(BattleInitData.isBattleTest && BattleInitData.fullAIOverride);
        Assert.Equal(new[] { "bear" }, BattleInitData.heroes.Select(c => c.id));
        Assert.Equal(107, BattleInitData.GetBattleID());
    }

    [Fact]
    public void J18_EnterBattle_LoadsTheMapAndSetsUpTheHeroesAndEveryWave()
    {
        StartTester();
        Fight("207", "Sand Dunes", true, "barbarian", "bear");

        // The typed area name decides the map, and the loaded map must carry that map's ID.
        Assert.Equal("Sand Dunes", BattleInitData.map.name);
        Assert.NotNull(Battle.map);
        Assert.Equal(BattleInitData.mapID, Battle.map.m_MapID);
        Assert.Equal(new[] { "barbarian", "bear" }, Heroes().Select(h => h.character.id));
        Assert.All(Heroes(), h => Assert.True(h.isHeroTeam));
        // Expected waves come from the enemy table for battle 207: each wave's units must match by
        // id in the same order, and only wave 0's are active at the start.
        var waves = GSBattleEnemy.GetBattleEnemies(207);
        Assert.Equal(waves.Count, Battle.characterManager.enemies.Count);
        for (int wave = 0; wave < waves.Count; wave++)
        {
            Assert.Equal(waves[wave].Select(c => c.id), Wave(wave).Select(e => e.character.id));
            Assert.All(Wave(wave), e => Assert.Equal(wave == 0, e.gameObject.activeSelf));
        }
        Assert.True(Battle.loadingComplete);
        // Once loading is complete the big loading screen is hidden.
        Assert.False(LoadingManager.Instance.bigLoad.activeInHierarchy);
    }

    [Fact]
    public void J19_PlayerTurn_PickASkill_TapToRetarget_TapAgainToConfirm()
    {
        StartTester();
        Fight("107", "Old Forest", false, "barbarian");
        Assert.Equal(State.PLAYER_SKILL_SELECTION, Now);
        BattleCharacter barbarian = Active;
        Assert.Equal("barbarian", barbarian.character.id);
        Assert.True(Object.FindObjectOfType<SkillSelectionPanelBehaviour>() != null);
        List<BattleCharacter> enemies = Wave(0);
        // A default target from the first wave is already chosen before any tap.
        Assert.Contains(Battle.skillManager.m_TargetedCharacter, enemies);

        Do("press BattleUI/SkillSelectionPanel/Skill1");
        Assert.Same(barbarian.activeSkills[0], barbarian.selectedSkill);
        // Any enemy other than the default target, so that a change of target can be seen.
        BattleCharacter other = enemies.First(e => e != Battle.skillManager.m_TargetedCharacter);
        Tap(other);
        Assert.Same(other, Battle.skillManager.m_TargetedCharacter);
        // A tap on the acting hero neither moves the target nor confirms the skill.
        Tap(barbarian);
        Assert.Same(other, Battle.skillManager.m_TargetedCharacter);
        Assert.Equal(State.PLAYER_SKILL_SELECTION, Now);

        // A second tap on the unit already targeted confirms it, and the skill runs.
        Tap(other);
        Assert.True(RunUntil(() => barbarian.lastUsedSkill != null, 20));
        Assert.Same(other, barbarian.lastUsedSkill.primaryTarget);
        Assert.Same(barbarian.activeSkills[0], barbarian.lastUsedSkill.skill);
        Assert.True(other.character.hp < other.character.maxHP);
        // Only the chosen target lost HP.
        Assert.All(enemies.Where(e => e != other), e => Assert.Equal(e.character.maxHP, e.character.hp));
    }

    [Fact]
    public void J20_CpuTurns_AutoBattleTakesOverThePlayersTurn_EnemiesPickUsableSkillsAndTargets_AStunnedEnemySkips()
    {
        StartTester();
        Fight("107", "Old Forest", false, "barbarian");
        BattleCharacter barbarian = Active;
        BattleCharacter blob = Wave(0).First(e => e.character.id == "blob"), crab = Wave(0).First(e => e.character.id == "crab");
        // stun_1 is built with the barbarian as source and the crab as target, then applied at
        // once, outside any turn.
        Effect stun = Effect.FromStaticEffect(GSEffect.ByID("stun_1"), barbarian.activeSkills[0], barbarian, crab, 1f);
        Battle.StartCoroutine(stun.Apply(0));

        Do("press BattleUI/BattleOptions/AutoBattle");
        Assert.True(menu_BattleOptions.IsAutoBattleOn());
        // The wait ends when the barbarian's turn comes again in round 2, after every turn of
        // round 1.
        Assert.True(RunUntil(() => Battle.characterTurnManager.currentRound == 2 && Active == barbarian, 60));

        Assert.NotNull(barbarian.lastUsedSkill);
        Assert.Contains(barbarian.lastUsedSkill.primaryTarget, Wave(0));
        Assert.NotNull(blob.lastUsedSkill);
        Assert.Same(barbarian, blob.lastUsedSkill.primaryTarget);
        // The stunned crab used no skill, yet it is not drawn as inactive.
        Assert.Null(crab.lastUsedSkill);
        Assert.False(crab.character.IsRenderedInactive());
    }

    [Fact]
    public void J21_ActionsAndEffects_AnAreaSkillHitsEveryEnemy_AppliesItsEffects_AndGoesOnCooldown()
    {
        StartTester();
        Fight("107", "Old Forest", false, "barbarian");
        BattleCharacter barbarian = Active;
        Skill warCry = barbarian.activeSkills[1];
        // The expected HP below has no crit factor, so this flag is set first.
        barbarian.tutorialCantCrit = true;
        // Button index 1 is the second skill, activeSkills[1].
        Do("call SkillSelectionPanelBehaviour buttonPressed 1");
        Assert.Same(warCry, barbarian.selectedSkill);
        List<BattleCharacter> enemies = Wave(0);
        // Expected HP is maxHP − round(attackPower × statSourceFraction × (1 − Defense)); e.g. 100
        // × 0.5 × (1 − 0.2) = 40, so an enemy of 300 maxHP ends at 260.
        float[] expected = enemies.Select(e => e.character.maxHP - Mathf.Round(barbarian.character.attackPower
            * GSEffect.ByID("dmg_warcry").statSourceFraction * (1f - e.character.Defense))).ToArray();

        // Tapping the current default target confirms at once, and the area skill then hits every
        // enemy of the wave.
        Tap(Battle.skillManager.m_TargetedCharacter);
        Assert.True(RunUntil(() => barbarian.lastUsedSkill != null, 20));

        Assert.Equal(warCry.localizedDisplayName, Object.FindObjectOfType<BattleUIManager>().skillActivationText.text);
        Assert.Equal(expected, enemies.Select(e => e.character.hp));
        Assert.True(warCry.IsOnCooldown());
        // Right after use the counter reads one more than cooldown, e.g. 3 for a cooldown of 2.
        Assert.Equal(warCry.cooldown + 1, warCry.currentCooldown);

        // On the barbarian's next turn a tap on War Cry tells why it can't be used.
        Assert.True(RunUntil(() => Active == barbarian && Now == State.PLAYER_SKILL_SELECTION, 30));
        Do("call SkillSelectionPanelBehaviour buttonPressed 1");
        // Pressing a skill that is on cooldown raises the tooltip with id "SkillCooldown" instead
        // of selecting it.
        Assert.Equal("SkillCooldown", Object.FindObjectOfType<SkillSelectionPanelBehaviour>().mUnuseableSkillTooltip.currentTooltip.id);
    }

    [Fact]
    public void J22_Waves_WeatherHitsEveryUnit_TheBannerShowsTheWave_AClearedWaveBringsTheNext_ThenTheBossWave()
    {
        StartTester();
        List<int> started = new List<int>();
        Fight("207", "Sand Dunes", true, "barbarian", "bear");
        // Subscribed after Fight, so the first wave's start is not recorded. Waves 1 and 2 later
        // report 2 and 3, so the number passed is currentWave + 1.
        BattleManager.onWaveStart += started.Add;
        Assert.Equal(0, Battle.currentWave);
        // When the first turn is chosen, every unit from getChars(0) must already be below full
        // HP.
        Assert.All(Battle.characterManager.getChars(0), u => Assert.True(u.character.hp < u.character.maxHP, u.name + " was not hit by the weather"));
        WaveIndicatorPanelBehaviour banner = Object.FindObjectOfType<BattleUIManager>().waveIndicatorPanel;
        Assert.Equal(BattleInitData.areaName, banner.areaText.text);
        // The banner reads wave 1 of 3 for the first wave.
        Assert.Equal(LocUtil.Localize("TXT_SCRIPTS_BattleUI_Wave", 1, 3), banner.waveText.text);
        // Counted now, while both waves are whole, to compare with the defeated list once both are
        // killed.
        int cleared = Wave(0).Count + Wave(1).Count;

        Kill(Wave(0));
        Assert.True(RunUntil(() => Battle.currentWave == 1 && Now == State.CPU_SKILL_SELECTION, 60));
        Assert.All(Wave(1), e => Assert.True(e.gameObject.activeSelf));
        // Overhead panels: the living units of the wave, the fallen's hidden.
        Assert.Equal(BattleManager.GetAllCurrentCharacters().Where(u => !u.character.isDead).Select(u => u.name).OrderBy(n => n),
            Object.FindObjectsOfType<DMCharacterUIHandler>().Where(h => h.gameObject.activeInHierarchy).Select(h => h.battleCharacter.name).OrderBy(n => n));
        // Wave 1 is not a boss wave, and wave 2, checked below, is.
        Assert.False(Battle.map.IsBossWave(1));

        Kill(Wave(1));
        Assert.True(RunUntil(() => Battle.currentWave == 2 && Now == State.CPU_SKILL_SELECTION, 60));
        Assert.Equal(new[] { 2, 3 }, started);
        Assert.True(Battle.map.IsBossWave(2));
        // The boss wave's intro has finished by the time the CPU chooses.
        Assert.True(IntroManager.IsFinished());
        Assert.True(Wave(2).Single().character.isBoss);
        Assert.Equal(cleared, Battle.defeatedEnemies.Count);
    }

    [Fact]
    public void J22_Weather_HitsInTheFirstRoundsOfAWave_AsManyAsItsDuration()
    {
        StartTester();
        // Console output is captured so the weather's activation lines can be counted, and the
        // finally puts the old writer back even if the wait fails.
        System.IO.StringWriter log = new System.IO.StringWriter();
        System.IO.TextWriter output = System.Console.Out;
        System.Console.SetOut(log);
        try
        {
            Fight("207", "Sand Dunes", true, "barbarian", "bear");
            // The heroes are kept standing so that the wave runs past the weather's rounds.
            Assert.True(RunUntil(() =>
            {
                Heroes().ForEach(h => h.character.hp = h.character.maxHP);
                // The wait stops two rounds past the weather's duration, or if the wave ends
                // early, a case the next assert rejects.
                return Battle.characterTurnManager.currentRound == BattleInitData.map.weatherDuration + 2 || Battle.currentWave > 0;
            }, 300));
        }
        finally
        {
            System.Console.SetOut(output);
        }
        Assert.Equal(0, Battle.currentWave);
        string weather = "Skill activation: " + GSSkill.ByID(BattleInitData.map.weatherSkillID).displayName;
        // Only lines that contain the weather skill's name count, e.g. a weatherDuration of 2
        // needs exactly two such lines.
        Assert.Equal(BattleInitData.map.weatherDuration, log.ToString().Split('\n').Count(line => line.Contains(weather)));
    }

    [Theory]
    [InlineData("won")]
    [InlineData("lost")]
    [InlineData("fled")]
    public void J23_BattleEnd_WonOrLostIsReportedOnce_FleeingIsNot_ThenBackToTheTesterWithTheChoicesRestored(string end)
    {
        StartTester();
        Fight("101", "Village Arena", true, "paladin");
        List<bool> results = new List<bool>();
        int defeated = -1;
        // Records each report, and defeated keeps the size of the last enemies collection passed.
        BattleManager.onBattleOver += (won, heroes, enemies) => { results.Add(won); defeated = enemies.Count; };
        int enemyCount = Wave(0).Count;

        if (end == "fled")
        {
            // Fleeing skips the kill and the wait for a report.
            Do("press BattleUI/BattleOptions/Flee");
        }
        else
        {
            Kill(end == "won" ? Wave(0) : Heroes());
            Assert.True(RunUntil(() => results.Count > 0, 60));
            Assert.True(BattleManager.IsBattleOver());
            // A win reports every first-wave enemy as defeated, and a loss reports none.
            Assert.Equal(end == "won" ? enemyCount : 0, defeated);
        }

        // The tester scene is reached again, through PostBattleClear, as the next line checks.
        Assert.True(RunUntil(() => Scene == "BattleTester" && Menu != null && Menu.gameObject.activeInHierarchy, 60));
        Assert.Equal(new[] { "PostBattleClear", "BattleTester" }, Scenes.Skip(Scenes.Count - 2));
        // "won" gives [true], "lost" gives [false] and "fled" gives no report at all.
        Assert.Equal(end == "fled" ? new bool[0] : new[] { end == "won" }, results);
        Assert.Equal(end == "won", BattleInitData.lastBattleWon);
        // The choices made before the fight show again in the new tester.
        Assert.EndsWith("(paladin)", Menu.playerTeam1.dropdown.captionText.text);
        Assert.StartsWith("101 - ", Menu.battleDropdown.captionText.text);
        Assert.Equal("Village Arena", Menu.areaDropdown.captionText.text);
        Assert.True(Menu.fullAIToggle.isOn);
    }

    [Fact]
    public void J23_MapBattleWon_TheServersExperienceKeyAndHeroExperienceReachThePlayer_AndTheVillageHeader()
    {
        EnterVillage();
        // The first three of the player's unit keys go into the hero picker slots through
        // PlayerPrefs, one key per slot index.
        int[] team = BlitzHelper.currentUser.units.Keys.Take(3).ToArray();
        int[] expBefore = team.Select(unit => BlitzHelper.currentUser.units[unit].GetExperience()).ToArray();
        for (int slot = 0; slot < team.Length; slot++)
        {
            PlayerPrefs.SetInt(string.Format(subMenu_HeroPicker.REMEMBER_SELECTED_UNIT_KEY, slot), team[slot]);
        }
        VillageManager.Instance.OpenMenu(VillageManager.MenuType.Menu_Map);
        Assert.True(RunUntil(() => VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_Map), 5));
        // Opens the first mission on the map, then starts it with the chosen team.
        Do("call menu_Map ButtonMission 0");
        Do("press MenuManager/Menu_Map/heroPicker/m_StartGameButton");
        Assert.True(RunUntil(() => Battle != null && Now == State.PLAYER_SKILL_SELECTION, 60));
        int battleID = BattleInitData.GetBattleID();
        Do("press BattleUI/BattleOptions/AutoBattle");
        // Each pass kills the whole current wave and then waits for the next wave's CPU turn or
        // the end; that wait is not asserted, so the loop checks IsBattleOver itself.
        while (!BattleManager.IsBattleOver())
        {
            Kill(Wave(Battle.currentWave));
            RunUntil(() => BattleManager.IsBattleOver() || Now == State.CPU_SKILL_SELECTION, 60);
        }
        // Both the battle-over panel and a nonzero account exp must show before Continue is
        // pressed.
        Assert.True(RunUntil(() => Object.FindObjectOfType<BattleUIManager>().battleOverPanel.activeSelf && BlitzHelper.currentUser.exp > 0, 30));
        Do("press BattleUI/BattleOverPanel/Continue");
        Assert.True(RunUntil(() => VillageManager.Instance != null && VillageManager.Instance.IsReady() && !LoadingManager.Instance.IsLoading(), 60));

        DB.BattleDB.BattleRewardObj rewards = DB.BattleDB.GetBattleRewards(battleID);
        Assert.Equal(rewards.userExp, BlitzHelper.currentUser.exp);
        Assert.True(DB.BattleDB.BattleIsBeaten(battleID));
        // Each hero gains the battle's userExp, e.g. 120 before and 50 in rewards gives 170.
        Assert.Equal(expBefore.Select(exp => exp + rewards.userExp), team.Select(unit => BlitzHelper.currentUser.units[unit].GetExperience()));
        Assert.Contains("VillageMain/userEXPText: " + DB.AccountLevelDB.GetExpTextToNextLevel(), Show());
    }

    [Fact]
    public void J24_BattleInfoPanels_TurnAndTargetReticles_AndTheTeamPanel_FollowTheTurnAndTheTarget_HelpPopupHides()
    {
        StartTester();
        Fight("107", "Old Forest", false, "barbarian");
        BattleCharacter barbarian = Active;
        Do("press BattleUI/SkillSelectionPanel/Skill1");
        // While a skill is being chosen, one turn reticle and one target reticle per first-wave
        // enemy are active, each named after its enemy.
        List<CharIndicator> shown = Object.FindObjectsOfType<CharIndicator>().Where(i => i.gameObject.activeInHierarchy).ToList();
        CharIndicator turn = shown.Single(i => i.name == "Turn Indicator");
        Assert.Equal(barbarian.transform.position, turn.transform.position);
        Assert.True(turn.m_HeroTurn.activeSelf);
        // A ParticleSystem is added so that the reticle's start rotation can be read on a later
        // turn.
        ParticleSystem sparks = turn.m_HeroTurn.AddComponent<ParticleSystem>();
        Assert.Equal(Wave(0).Select(e => "Target Indicator (" + e.name + ")").OrderBy(n => n), shown.Where(i => i != turn).Select(i => i.name).OrderBy(n => n));

        BattleCharacter other = Wave(0).First(e => e != Battle.skillManager.m_TargetedCharacter);
        Tap(other);
        CharIndicator selected = Object.FindObjectsOfType<CharIndicator>().Single(i => i.gameObject.activeInHierarchy && i.name == "Target Indicator (" + other.name + ")");
        Assert.True(selected.m_EnemySelected.activeSelf);
        Assert.Equal(other.transform.position, selected.transform.position);
        TeamPanel team = Object.FindObjectOfType<TeamPanel>();
        Assert.Same(other, team.battleCharacter);
        // HP is shown rounded up after a small epsilon is taken off, so 40.2 reads 41 and 41.0
        // stays 41.
        Assert.Equal(Mathf.CeilToInt(other.character.hp - Core.Util.LOW_PRECISION_EPSILON).ToString(), team.hpText.text);
        // The panel lists the tapped unit's skills by localized name, in order.
        Assert.Equal(other.character.skills.Select(x => x.localizedDisplayName), team.skillContainer.GetComponentsInChildren<TeamPanelSkill>().Select(x => x.displayName.text));

        Tap(other);
        Assert.True(RunUntil(() => barbarian.lastUsedSkill != null, 20));
        // Once the skill is confirmed, no target reticle stays active.
        Assert.DoesNotContain(Object.FindObjectsOfType<CharIndicator>(), i => i.gameObject.activeInHierarchy && i.name.StartsWith("Target Indicator"));

        // A later turn: the unit shown is tapped again and the panel shows its HP and effects now.
        Assert.True(RunUntil(() => Now == State.PLAYER_SKILL_SELECTION, 60));
        // The hero's turn reticle, hidden through the enemies' turns, is flipped again as it shows.
        Assert.Equal(Mathf.PI, sparks.startRotation);
        // A tap on the same unit refreshes the panel with its HP now.
        Tap(other);
        Assert.Equal(Mathf.CeilToInt(other.character.hp - Core.Util.LOW_PRECISION_EPSILON).ToString(), team.hpText.text);
        Assert.True(other.character.hp < other.character.maxHP);
        // Each visible effect shows its title, plus the remaining duration in brackets unless it
        // is permanent, e.g. "Burn (2)".
        Assert.Equal(other.character.GetAllEffects(true).Where(e => e.isVisible).Select(e => e.tooltipTitle + (e.isPermanent ? "" : " (" + e.durationRemaining + ")")),
            team.m_StatusBar.GetComponentsInChildren<Text>().Select(x => x.text));

        StatusEffectsHelpPopup help = Object.FindObjectOfType<BattleUIManager>().transform.Find("StatusEffectsHelpPopup").GetComponent<StatusEffectsHelpPopup>();
        Do("press BattleUI/TeamPanel/StatusBar");
        Assert.True(help.gameObject.activeSelf);
        Do("press BattleUI/StatusEffectsHelpPopup/Close");
        // The popup is checked only after one wait, not straight after the press.
        Do("wait 1");
        Assert.False(help.gameObject.activeSelf);
    }

    [Fact]
    public void J25_CharacterStats_TheTesterShowsAUnitsStats_WhichGrowWithLevelRankAndAwakening()
    {
        StartTester();
        Do("type " + Tester + "Hero2 (ranger)");
        // Typing into Hero2 fills playerTeam2 and opens the info panel for it.
        Character ranger = Menu.playerTeam2.character;
        Assert.True(Menu.heroInfo.gameObject.activeSelf);
        Assert.EndsWith("(ranger)", Menu.heroInfo.m_NameText.text);
        // HP and ATK are rounded, and DEF is shown as a whole percent, e.g. a Defense of 0.25
        // gives "DEF 25%".
        Assert.StartsWith("HP " + Mathf.RoundToInt(ranger.maxHP) + "\nATK " + Mathf.RoundToInt(ranger.attackPower) + "\nDEF " + Mathf.RoundToInt(ranger.Defense * 100) + "%", Menu.heroInfo.m_StatsText.text);

        GSCharacter row = GSCharacter.ByID("ranger");
        Character first = Character.FromCharacter(row, 0, 1);
        // fifth gets the total experience for level 5 at the row's rarity, and ranked differs from
        // first only in its last argument, 3 instead of 1.
        Character fifth = Character.FromCharacter(row, GSLevelExperience.total(5, row.rarity), 1);
        Character ranked = Character.FromCharacter(row, 0, 3);
        Assert.Equal(1, first.level);
        Assert.Equal(5, fifth.level);
        Assert.True(fifth.power > first.power && ranked.power > first.power);
        Assert.True(fifth.maxHP > first.maxHP && fifth.attackPower > first.attackPower);
        // A new character's skills are the row's five skill ids, in order.
        Assert.Equal(first.skills.Select(s => s.id), new[] { row.skillID1, row.skillID2, row.skillID3, row.skillID4, row.skillID5 });

        // An awakening key swaps in the skill's awakened form and adds to the power.
        GSCharacter barbarian = GSCharacter.ByID("barbarian");
        Character plain = Character.FromCharacter(barbarian, 0, 1);
        Character awakened = Character.FromCharacter(barbarian, 0, 1, -1, new Dictionary<int, int> { { 501, 1 } });
        Assert.Equal(1, awakened.awakenedLevel);
        Assert.Equal("9", plain.skills[0].id);
        // With key 501 at 1, skill "9" becomes "9a".
        Assert.Equal("9a", awakened.skills[0].id);
        Assert.True(awakened.power > plain.power);
    }
}
