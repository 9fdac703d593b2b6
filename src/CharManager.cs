using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the battle's units: the heroes by team slot and each enemy group (wave) by slot. It sets
/// them up on the map's rails, moves and removes them, and answers the wave checks.
/// </summary>
public class CharManager
{
    public CharSetup cs;
    public Dictionary<int, BattleCharacter> heroes = new Dictionary<int, BattleCharacter>();
    public Dictionary<int, Dictionary<int, BattleCharacter>> enemies = new Dictionary<int, Dictionary<int, BattleCharacter>>();

    /// <summary>
    /// Heroes waiting for the wave they enter on (Character.entersOnWave).
    /// </summary>
    private List<Character> m_DelayedHeroes = new List<Character>();

    /// <summary>
    /// The heroes that are in play and the wave's enemies.
    /// </summary>
    public List<BattleCharacter> getChars(int wave)
    {
        List<BattleCharacter> chars = heroes.Values.ToList();
        if (enemies.ContainsKey(wave))
        {
            chars.AddRange(enemies[wave].Values);
        }
        return chars;
    }

    public List<BattleCharacter> getAvailableChars(int wave)
    {
        return getChars(wave).Where(x => x != null && x.character != null && !x.character.isDead).ToList();
    }

    public bool doesEnemyGroupExist(int group)
    {
        return BattleInitData.enemies != null && group >= 0 && group < BattleInitData.enemies.Count;
    }

    public bool isEnemyGroupDead(int group)
    {
        if (!enemies.ContainsKey(group))
        {
            return true;
        }
        return enemies[group].Values.All(x => x == null || x.character.isDead);
    }

    public bool areAllHeroesDead()
    {
        return heroes.Values.All(x => x == null || x.character.isDead);
    }

    public void setupEnemies(RailManager map, int group, Action<string> onError)
    {
        Dictionary<int, BattleCharacter> groupChars = new Dictionary<int, BattleCharacter>();
        enemies[group] = groupChars;
        Character[] characters = BattleInitData.enemies[group];
        for (int index = 0; index < characters.Length; index++)
        {
            if (characters[index] == null)
            {
                continue;
            }
            try
            {
                BattleCharacter enemy = cs.CreateBattleCharacter(characters[index], map != null ? map.GetEnemyPosition(group, index) : null, false, index, group);
                // Later groups wait inactive until their wave starts.
                enemy.gameObject.SetActive(group == 0);
                groupChars[index] = enemy;
            }
            catch (Exception e)
            {
                onError?.Invoke("Could not set up enemy " + characters[index].id + " of group " + group + ": " + e.Message);
            }
        }
    }

    /// <summary>
    /// Heroes that enter on a later wave are held back until addDelayedHeroes.
    /// </summary>
    public void setupHeroes(List<Character> characters, RailManager map, Action<string> onError)
    {
        int teamIndex = 0;
        foreach (Character character in characters)
        {
            if (character == null)
            {
                continue;
            }
            if (character.entersOnWave > 0)
            {
                m_DelayedHeroes.Add(character);
                continue;
            }
            try
            {
                setupHero(character, map, teamIndex);
            }
            catch (Exception e)
            {
                onError?.Invoke("Could not set up hero " + character.id + ": " + e.Message);
            }
            teamIndex++;
        }
    }

    public BattleCharacter setupHero(Character character, RailManager map, int teamIndex)
    {
        BattleCharacter hero = cs.CreateBattleCharacter(character, map != null ? map.GetHeroPosition(teamIndex) : null, true, teamIndex);
        heroes[teamIndex] = hero;
        return hero;
    }

    public void removeHero(Character character)
    {
        foreach (var pair in heroes.Where(x => x.Value != null && x.Value.character == character).ToList())
        {
            heroes.Remove(pair.Key);
        }
    }

    public void removeEnemies(int group)
    {
        if (!enemies.ContainsKey(group))
        {
            return;
        }
        foreach (BattleCharacter enemy in enemies[group].Values)
        {
            if (enemy != null)
            {
                enemy.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Drops the effects that ended on every unit still in play.
    /// </summary>
    public void removeEffectsOnRoundOver()
    {
        foreach (BattleCharacter battleCharacter in heroes.Values)
        {
            if (battleCharacter != null && !battleCharacter.character.isDead)
            {
                battleCharacter.character.RemoveEndingEffects();
            }
        }
    }

    /// <summary>
    /// Moves the heroes to the rail of the given group; returns the movement time.
    /// </summary>
    public float moveHeroesToNextGroup(RailManager map, int group)
    {
        return map != null ? map.StartOpponentMovement(group) : 0f;
    }

    /// <summary>
    /// Sets up the held-back heroes that enter on this wave, in free team slots up to the team
    /// size. True when any entered.
    /// </summary>
    public bool addDelayedHeroes(int wave, RailManager map, int heroCount)
    {
        bool added = false;
        foreach (Character character in m_DelayedHeroes.Where(x => x.entersOnWave <= wave).ToList())
        {
            if (heroCount >= subMenu_HeroPicker.MAX_UNITS)
            {
                break;
            }
            int slot = 0;
            while (heroes.ContainsKey(slot))
            {
                slot++;
            }
            setupHero(character, map, slot);
            m_DelayedHeroes.Remove(character);
            heroCount++;
            added = true;
        }
        return added;
    }

    /// <summary>
    /// Marks which units the active character can target with its selected skill.
    /// </summary>
    public void SetTargettingColors(BattleCharacter activeCharacter, int wave)
    {
        List<BattleCharacter> targets = activeCharacter != null && activeCharacter.selectedSkill != null
            ? SkillTargetManager.SkillTarget.ToCharacterList(SkillTargetManager.GetAllPossibleTargets(activeCharacter, activeCharacter.selectedSkill))
            : new List<BattleCharacter>();
        foreach (BattleCharacter battleCharacter in getChars(wave))
        {
            if (battleCharacter != null)
            {
                battleCharacter.isValidTarget = targets.Contains(battleCharacter);
            }
        }
    }

    /// <summary>
    /// Sets isValidTarget from BattleManager.possibleTargets (none while it is null).
    /// </summary>
    public void UpdateValidTargets()
    {
        BattleManager battleManager = BattleManager.Instance();
        List<BattleCharacter> targets = battleManager != null ? battleManager.possibleTargets : null;
        foreach (BattleCharacter battleCharacter in getChars(battleManager != null ? battleManager.currentWave : 0))
        {
            if (battleCharacter != null)
            {
                battleCharacter.isValidTarget = targets != null && targets.Contains(battleCharacter);
            }
        }
    }

    /// <summary>
    /// Destroys the units of the groups before the current one.
    /// </summary>
    public void CleanUpPreviousWaves(int currentWave)
    {
        foreach (int group in enemies.Keys.Where(x => x < currentWave).ToList())
        {
            foreach (BattleCharacter enemy in enemies[group].Values)
            {
                if (enemy != null)
                {
                    UnityEngine.Object.Destroy(enemy.gameObject);
                }
            }
            enemies[group].Clear();
        }
    }

    public void CleanUp()
    {
        foreach (BattleCharacter battleCharacter in heroes.Values.Concat(enemies.Values.SelectMany(x => x.Values)))
        {
            if (battleCharacter != null)
            {
                UnityEngine.Object.Destroy(battleCharacter.gameObject);
            }
        }
        heroes.Clear();
        enemies.Clear();
        m_DelayedHeroes.Clear();
    }
}
