/*
 * Tests battle rules against a live BattleManager run in process. The constructor clears the
 * static state a battle reads, loads every JSON table into its row class by reflection, fixes
 * Unity's random seed and fields three heroes against one wave of three enemies. Tests drive
 * skills through Cast, which runs SkillManager.startSkill as a coroutine and pumps Engine frames
 * until it ends, and drive turns through StartTurn and EndTurn over every available unit. Expected
 * values come from Hit and the effect rows and are checked against hp or effect state. xUnit
 * builds a fresh instance per test, so the constructor and Dispose both reset the shared static
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The rules the battle jobs rest on (J21): units built as the battle builds them (Character.FromCharacter from the
/// server stand-in's sample tables, CharSetup through CharManager) on a BattleManager of their own, skills run by
/// SkillManager.startSkill without their controller prefabs. Expected numbers are computed from the units' own stats
/// and the effect rows at run time, never written in. No unit crits unless a test says so.
/// </summary>
public class BattleRuleTests : IDisposable
{
    /// <summary>
    /// The helpers reach the battle's character, skill and turn managers through this one
    /// BattleManager.
    /// </summary>
    private readonly BattleManager m_Battle;
    /// <summary>
    /// Heroes in slot order, so index 0 is the first id passed to Units.
    /// </summary>
    private BattleCharacter[] m_Heroes;
    /// <summary>
    /// Taken from the Values of wave 0's map, and tests pick enemies by position in this array.
    /// </summary>
    private BattleCharacter[] m_Enemies;

    public BattleRuleTests()
    {
        // RestartGame runs before ResetBattleState because RestartGame leaves the battle set-up
        // and tutorial flags in place.
        StartSceneManager.RestartGame();
        ResetBattleState();
        Engine.Reset();
        // Tables are cleared before loading so rows from an earlier test can't survive into this
        // one.
        GSStaticData.ClearAllTables();
        LoadTables();
        // A fixed seed, set before any unit exists, makes any random roll in set-up and skills
        // repeat on every run.
        UnityEngine.Random.InitState(4);
        m_Battle = new GameObject("BattleManager").AddComponent<BattleManager>();
        // Wave 0 is the only wave Units fills and the only wave the helpers read.
        m_Battle.currentWave = 0;
        m_Battle.characterManager = new CharManager { cs = new CharSetup() };
        m_Battle.skillManager = SkillManager.createSkillManager();
        // The tests rely on these positions: heroes 0 barbarian, 1 druid, 2 bear; enemies 0 blob,
        // 1 crab, 2 evil_barb.
        Units(new[] { "barbarian", "ivy_druid", "bear" }, new[] { "blob", "crab", "evil_barb" });
    }

    public void Dispose()
    {
        // Runs the constructor's resets in reverse so the static tables and flags don't leak into
        // the next test class.
        Engine.Reset();
        GSStaticData.ClearAllTables();
        ResetBattleState();
    }

    /// <summary>
    /// What another test's run may leave behind and a battle reads: the battle's set-up and the tutorial flags (a
    /// hero in a tutorial battle can't die). RestartGame keeps both.
    /// </summary>
    public static void ResetBattleState()
    {
        BattleInitData.Reset();
        IntroTutorialManager.isTutorial = false;
        IntroTutorialManager.isIntroBattle = false;
    }

    /// <summary>Every table of the server stand-in's data folder, by the class of the file's name.</summary>
    private static void LoadTables()
    {
        // A file loads only if its name without extension equals the class name of a GSStaticData
        // subtype in Character's assembly; for example, a file named GSSkill.json fills
        // GSStaticData<GSSkill>, and files with no matching class are skipped.
        foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data", "tables"), "*.json"))
        {
            Type row = typeof(Character).Assembly.GetTypes().FirstOrDefault(t => t.Name == Path.GetFileNameWithoutExtension(file) && typeof(GSStaticData).IsAssignableFrom(t));
            if (row != null)
            {
                // LoadFromText is found by name on the closed generic type and invoked as a static
                // method, hence the null target.
                typeof(GSStaticData<>).MakeGenericType(row).GetMethod("LoadFromText").Invoke(null, new object[] { File.ReadAllText(file) });
            }
        }
    }

    private void Units(string[] heroes, string[] enemies)
    {
        // Each hero is set up at slot i, the same index it gets in m_Heroes.
        m_Heroes = heroes.Select((id, i) => m_Battle.characterManager.setupHero(Character.FromCharacter(GSCharacter.ByID(id), 0, 1), null, i)).ToArray();
        // Enemies go in through BattleInitData as a single wave, because setupEnemies is given
        // only the wave index 0.
        BattleInitData.enemies = new List<Character[]> { enemies.Select(id => Character.FromCharacter(GSCharacter.ByID(id), 0, 1)).ToArray() };
        // The error callback throws, so a failed set-up fails the test instead of leaving an empty
        // wave.
        m_Battle.characterManager.setupEnemies(null, 0, error => throw new Exception(error));
        m_Enemies = m_Battle.characterManager.enemies[0].Values.ToArray();
        foreach (BattleCharacter unit in m_Heroes.Concat(m_Enemies))
        {
            // Every unit starts unable to crit so damage is exact; a test that wants a crit clears
            // the flag on one unit.
            unit.tutorialCantCrit = true;
        }
        // Two frames let work started during set-up run before a test reads any unit.
        Engine.RunFrames(2);
    }

    private static Skill SkillOf(BattleCharacter caster, string id)
    {
        Skill skill = Skill.FromStaticSkill(GSSkill.ByID(id), caster.character);
        skill.controller = null;
        return skill;
    }

    private void Cast(BattleCharacter caster, BattleCharacter target, string id)
    {
        Cast(caster, target, SkillOf(caster, id));
    }

    private void Cast(BattleCharacter caster, BattleCharacter target, Skill skill)
    {
        bool done = false;
        // Then flips done only after the skill's whole routine has finished.
        m_Battle.StartCoroutine(Then(m_Battle.skillManager.startSkill(caster, target, skill, m_Battle, true), () => done = true));
        // RunUntil gives up after 10 seconds, so a skill that never ends fails the assertion
        // instead of hanging the run.
        Assert.True(Engine.RunUntil(() => done, 10f));
        // One more second lets anything the skill left running finish before the test asserts.
        Engine.RunFor(1f);
    }

    private static IEnumerator Then(IEnumerator routine, Action end)
    {
        // Yielding an IEnumerator inside a Unity coroutine waits for that routine to complete; if
        // it throws, end never runs and the caller's RunUntil times out.
        yield return routine;
        end();
    }

    private void ResolveDeaths()
    {
        // ResolveCharacterDeaths is a private instance method, so it is reached by reflection; the
        // following second of frames lets revivals and death triggers play out.
        typeof(BattleManager).GetMethod("ResolveCharacterDeaths", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m_Battle, null);
        Engine.RunFor(1f);
    }

    /// <summary>One turn of the unit: every unit's turn start, then every unit's turn end.</summary>
    private void Turn(BattleCharacter active)
    {
        StartTurn(active);
        EndTurn(active);
    }

    private void StartTurn(BattleCharacter active)
    {
        // Turn start runs synchronously on every available unit of wave 0, each told which unit is
        // active.
        m_Battle.characterManager.getAvailableChars(0).ForEach(unit => unit.newTurnStarting(active));
    }

    private void EndTurn(BattleCharacter active)
    {
        // Unlike turn start, each unit's turn end is a coroutine, and each one finishes before the
        // next begins so their effects resolve one at a time.
        foreach (BattleCharacter unit in m_Battle.characterManager.getAvailableChars(0))
        {
            bool done = false;
            m_Battle.StartCoroutine(Then(unit.currentTurnEnding(active), () => done = true));
            Assert.True(Engine.RunUntil(() => done, 10f));
        }
    }

    /// <summary>The effect row's stat of the caster times its fraction, through the target's defence.</summary>
    private static float Hit(string effectId, BattleCharacter caster, BattleCharacter target)
    {
        GSEffect row = GSEffect.ByID(effectId);
        // No rounding happens here; the tests round. Example: a source stat of 100, a fraction of
        // 1.5 and a target Defense of 0.2 give 100 × 1.5 × 0.8 = 120.
        return caster.character.GetStatValue(row.statSource) * row.statSourceFraction * (1f - target.character.Defense);
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void Damage_IsTheSourceStatThroughTheTargetsDefence_TimesCritDamageOnACrit(bool defenceBuff, bool crit)
    {
        BattleCharacter barbarian = m_Heroes[0], crab = m_Enemies[1];
        float defence = crab.character.Defense;
        // The crab casts skill 11 on itself, which must raise its Defense by exactly the
        // buff_def_roar fraction.
        if (defenceBuff)
        {
            Cast(crab, crab, "11");
            Assert.Equal(defence + GSEffect.ByID("buff_def_roar").statSourceFraction, crab.character.Defense, 3);
        }
        if (crit)
        {
            barbarian.tutorialCantCrit = false;
            // Setting crit to 1 and clearing the stat cache makes the next hit a crit.
            barbarian.character.crit = 1f;
            barbarian.character.ClearCache();
        }
        // Computed after any buff, so Hit sees the buffed defence.
        float expected = Hit("dmg_cleave", barbarian, crab) * (crit ? barbarian.character.CritDamage : 1f);

        Cast(barbarian, crab, "9");

        // The crab starts at maxHP, so its hp loss is the rounded hit.
        Assert.Equal(crab.character.maxHP - Mathf.Round(expected), crab.character.hp);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Heal_RestoresUpToMaxHp_ExceptOnAWoundedUnit(bool wounded)
    {
        BattleCharacter barbarian = m_Heroes[0], druid = m_Heroes[1], bear = m_Heroes[2];
        if (wounded)
        {
            Cast(m_Enemies[2], barbarian, "9a");
            Assert.True(barbarian.character.HasEffect(EffectType.Wound));
        }
        // hp is set after the wounding hit, so the test measures only the heal.
        barbarian.character.hp = 100;
        // One point short of maxHP, so any heal larger than 1 shows the cap.
        bear.character.hp = bear.character.maxHP - 1;
        float heal = Mathf.Round(druid.character.willPower * GSEffect.ByID("heal_bloom").statSourceFraction);

        Cast(druid, druid, "14");

        // In the unwounded case this expects 100 + heal, which holds only while that sum stays at
        // or below the barbarian's maxHP.
        Assert.Equal(wounded ? 100 : 100 + heal, barbarian.character.hp);
        Assert.Equal(bear.character.maxHP, bear.character.hp);
    }

    [Fact]
    public void Shield_SoaksTheHitBeforeHp_AndIsRemovedWhenUsedUp()
    {
        BattleCharacter barbarian = m_Heroes[0], bear = m_Heroes[2], crab = m_Enemies[1];
        Cast(bear, bear, "h_shieldwall");
        float shield = bear.character.willPower * GSEffect.ByID("shield_wall").statSourceFraction;
        // The bear's cast must give every hero exactly one shield of the bear's willPower times
        // the row's fraction.
        Assert.All(m_Heroes, unit => Assert.Equal(shield, unit.character.GetEffectsOfType(EffectType.Shield).Single().setAmount, 3));
        float hit = Hit("dmg_maul", crab, barbarian);
        // The hit must exceed the shield so that part of it reaches hp and the shield is used up.
        Assert.True(hit > shield);

        Cast(crab, barbarian, "10");

        Assert.Equal(barbarian.character.maxHP - Mathf.Round(hit - shield), barbarian.character.hp);
        Assert.Empty(barbarian.character.GetEffectsOfType(EffectType.Shield));
        // Only the struck unit loses its shield; the bear's stays.
        Assert.Single(bear.character.GetEffectsOfType(EffectType.Shield));
    }

    [Fact]
    public void Stun_KeepsTheUnitInactiveThroughItsNextTurn_ThenWearsOff()
    {
        BattleCharacter blob = m_Enemies[0];
        // The stun is built straight from its row with the bear's skill 10 as its source and
        // applied without a cast.
        Effect stun = Effect.FromStaticEffect(GSEffect.ByID("stun_1"), SkillOf(m_Heroes[2], "10"), m_Heroes[2], blob, 1f);
        m_Battle.StartCoroutine(stun.Apply(0));
        Engine.RunFrames(2);
        Assert.True(blob.character.IsRenderedInactive());

        // Another unit's full turn must not wear it off.
        Turn(m_Heroes[0]);
        Assert.True(blob.character.IsRenderedInactive());
        StartTurn(blob);
        Assert.True(blob.character.IsRenderedInactive(), "the stunned unit's own turn is skipped");
        // It ends only when the stunned unit's own turn ends.
        EndTurn(blob);
        Assert.False(blob.character.IsRenderedInactive());
    }

    [Fact]
    public void Taunt_ForcesSingleTargetSkillsOntoTheTaunter_WhileAreaSkillsHitEveryone()
    {
        BattleCharacter barbarian = m_Heroes[0], crab = m_Enemies[1];
        // The same self-cast as in the damage test; here the test expects it to leave a taunt on
        // the crab.
        Cast(crab, crab, "11");

        Func<string, List<BattleCharacter>> targets = id =>
            SkillTargetManager.SkillTarget.ToCharacterList(SkillTargetManager.GetAllPossibleTargets(barbarian, SkillOf(barbarian, id)));
        Assert.Equal(new[] { crab }, targets("9"));
        // Area targets are compared after sorting by teamIndex because their order isn't part of
        // the rule.
        Assert.Equal(m_Enemies.OrderBy(x => x.teamIndex), targets("2").OrderBy(x => x.teamIndex));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Deathless_BringsAKilledUnitBackOnce_UnlessReviveIsBlocked(bool reviveBlocked)
    {
        BattleCharacter barbarian = m_Heroes[0];
        // The druid's guardian skill is expected to leave Deathless on the barbarian.
        Cast(m_Heroes[1], barbarian, "h_guardian");
        if (reviveBlocked)
        {
            Cast(m_Enemies[2], barbarian, "e_curse");
        }
        // 10 hp leaves the crab's hit enough to kill.
        barbarian.character.hp = 10;

        Cast(m_Enemies[1], barbarian, "10");
        // The unit is dead before ResolveDeaths, so any revival happens while deaths are resolved.
        Assert.True(barbarian.character.isDead);
        ResolveDeaths();

        Assert.Equal(reviveBlocked, barbarian.character.isDead);
        if (!reviveBlocked)
        {
            Assert.Equal(Mathf.Round(barbarian.character.maxHP * GSEffect.ByID("deathless_3").statSourceFraction), barbarian.character.hp);
            // Deathless is consumed by the revival, so it works once.
            Assert.False(barbarian.character.HasEffect(EffectType.Deathless));
        }
    }

    [Fact]
    public void LastGasp_ADyingUnitHitsTheUnitWhoseTurnItIs()
    {
        BattleCharacter blob = m_Enemies[0], bear = m_Heroes[2];
        blob.ApplyPassive(SkillOf(blob, "e_throes"));
        blob.character.hp = 10;
        // The bear is both the killer and the active unit, so the dying blob's strike lands on it.
        m_Battle.characterTurnManager.activeCharacter = bear;
        float expected = Hit("dmg_throes", blob, bear);

        Cast(bear, blob, "10");
        ResolveDeaths();

        Assert.True(blob.character.isDead);
        Assert.Equal(bear.character.maxHP - Mathf.Round(expected), bear.character.hp);
    }

    [Fact]
    public void Threshold_FiresItsFollowUpOnceWhenHpFallsBelowIt_GivingAttackAndGoFirst()
    {
        BattleCharacter evilBarb = m_Enemies[2];
        evilBarb.ApplyPassive(SkillOf(evilBarb, "e_enrage"));
        float attack = evilBarb.character.attackPower;
        float line = evilBarb.character.maxHP * GSEffect.ByID("threshold_enrage").statSourceFraction;
        // Example: maxHP 200 and fraction 0.5 give a line of 100; hp becomes 102, and the 1-point
        // hit below leaves 101, still above the line, so nothing fires.
        evilBarb.character.hp = Mathf.Ceil(line) + 2;
        evilBarb.ApplyDamage(m_Heroes[0], 1, false, "");
        Engine.RunFrames(2);
        Assert.False(evilBarb.character.HasEffect(EffectType.GoFirst));

        // The barbarian's hit takes hp below the line, which must grant GoFirst and raise attack
        // by the buff_enrage fraction.
        Cast(m_Heroes[0], evilBarb, "9");
        Assert.True(evilBarb.character.HasEffect(EffectType.GoFirst));
        Assert.Equal(attack * (1f + GSEffect.ByID("buff_enrage").statSourceFraction), evilBarb.character.attackPower, 2);

        evilBarb.ApplyDamage(m_Heroes[0], 1, false, "");
        evilBarb.ApplyHeal(evilBarb.character.maxHP, false, "");
        // After a full heal, damage of maxHP − line + 1 leaves hp at line − 1 (200 − 101 = 99 in
        // the example), below the line again, yet the effect count and attack must stay the same.
        evilBarb.ApplyDamage(m_Heroes[0], evilBarb.character.maxHP - line + 1, false, "");
        Engine.RunFrames(2);
        Assert.Single(evilBarb.character.GetEffectsOfType(EffectType.GoFirst));
        Assert.Equal(attack * (1f + GSEffect.ByID("buff_enrage").statSourceFraction), evilBarb.character.attackPower, 2);
    }

    [Fact]
    public void Cooldown_BlocksASkillUntilItsOwnersTurnsHaveCountedItDown()
    {
        BattleCharacter barbarian = m_Heroes[0];
        Skill warCry = barbarian.activeSkills[1];
        Assert.Equal("2", warCry.id);

        Cast(barbarian, m_Enemies[0], warCry);
        // After the cast, the skill can't be used until its cooldown has been counted down.
        Assert.False(warCry.IsUseable());
        Turn(m_Enemies[0]);
        // An enemy's turn leaves the count at cooldown + 1.
        Assert.Equal(warCry.cooldown + 1, warCry.currentCooldown);
        // Each of the barbarian's own turn starts counts down once. With a cooldown of 2 the count
        // starts at 3, and the skill is usable only on the third turn; the enemy turns between
        // show that other units' turns don't count.
        for (int turn = 1; turn <= warCry.cooldown + 1; turn++)
        {
            barbarian.newTurnStarting(barbarian);
            Assert.Equal(turn == warCry.cooldown + 1, warCry.IsUseable());
            Turn(m_Enemies[0]);
        }
        // The slot-0 skill was never cast, so it stays usable throughout.
        Assert.True(barbarian.activeSkills[0].IsUseable());
    }

    [Fact]
    public void TurnOrder_FasterUnitsFirst_RarityBreaksTies_GoFirstBeatsSpeed()
    {
        // Adding a fourth hero at slot 3 makes 4 heroes and 3 enemies, the 7 units counted below.
        BattleCharacter paladin = m_Battle.characterManager.setupHero(Character.FromCharacter(GSCharacter.ByID("paladin"), 0, 1), null, 3);
        CharTurnManager turns = m_Battle.characterTurnManager;
        turns.OnWaveStart(m_Battle.characterManager.getChars(0));
        List<BattleCharacter> order = turns.sortedCharacters;
        Assert.Equal(7, order.Count);
        // The tie-break check needs the paladin and evil_barb to have equal Speed, so that is
        // asserted first.
        Assert.Equal(paladin.character.Speed, m_Enemies[2].character.Speed);
        Assert.True(order.IndexOf(paladin) < order.IndexOf(m_Enemies[2]), "the rarer of two equally fast units goes first");
        for (int i = 1; i < order.Count; i++)
        {
            Character before = order[i - 1].character, after = order[i].character;
            // Adjacent pairs must run in descending Speed, with descending rarity on ties.
            Assert.True(before.Speed > after.Speed || before.Speed == after.Speed && before.rarity >= after.rarity,
                before.id + " before " + after.id);
        }

        BattleCharacter slowest = order.Last();
        Effect goFirst = Effect.FromStaticEffect(GSEffect.ByID("gofirst_enrage"), SkillOf(slowest, "e_enrage"), slowest, slowest, 1f);
        m_Battle.StartCoroutine(goFirst.Apply(0));
        Engine.RunFrames(2);
        // Re-sorting after GoFirst must put the slowest unit first, ahead of faster units.
        turns.OnWaveStart(m_Battle.characterManager.getChars(0));
        Assert.Same(slowest, turns.sortedCharacters[0]);
    }

    /// <summary>Every living unit's turn in order, as BattleManager's round loop starts them (the fallen skipped).</summary>
    private static void PlayRound(CharTurnManager turns)
    {
        // Count is read on every pass and entries are picked by index, so a dead entry left in the
        // list is skipped rather than removed.
        for (int i = 0; i < turns.sortedCharacters.Count; i++)
        {
            if (turns.sortedCharacters[i] != null && !turns.sortedCharacters[i].character.isDead)
            {
                turns.StartTurn(i);
            }
        }
    }

    [Fact]
    public void Rounds_CountAtEachRoundsFirstTurn_EvenAfterTheUnitAtIndex0Died_AndTheOrderIsSortedAgain()
    {
        CharTurnManager turns = m_Battle.characterTurnManager;
        turns.indicatorManager = null;
        turns.OnWaveStart(m_Battle.characterManager.getChars(0));
        Assert.Equal(1, turns.currentRound);
        // One full round takes the counter from 1 to 2.
        PlayRound(turns);
        Assert.Equal(2, turns.currentRound);

        BattleCharacter first = turns.sortedCharacters[0], slowest = turns.sortedCharacters.Last();
        // Damage equal to the unit's own hp kills the unit at index 0.
        first.ApplyDamage(first, first.character.hp, true, "");
        ResolveDeaths();
        Effect goFirst = Effect.FromStaticEffect(GSEffect.ByID("gofirst_enrage"), SkillOf(slowest, "e_enrage"), slowest, slowest, 1f);
        m_Battle.StartCoroutine(goFirst.Apply(0));
        Engine.RunFrames(2);
        // Neither the death nor the GoFirst changes the round count.
        Assert.Equal(2, turns.currentRound);
        PlayRound(turns);
        // The dead unit is skipped but keeps index 0; the slowest unit, now carrying GoFirst, is
        // expected right behind it.
        Assert.Same(slowest, turns.sortedCharacters[1]);
        // The round still counts even though the unit at index 0 took no turn.
        Assert.Equal(3, turns.currentRound);
    }
}
