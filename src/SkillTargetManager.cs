/*
 * GetAllPossibleTargets picks a candidate team from the skill's target type and the caster's side,
 * then keeps the dead or the living members. For a single-target enemy skill it narrows them to
 * taunting units when any exist. Each unit left is wrapped in a SkillTarget, and ToCharacterList
 * unwraps such a list back to characters. Missing input gives an empty list, never null.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Works out which units a skill may target: living enemies (a Taunt among them narrows the
/// choice to the taunting units), living allies (fallen ones for a revive), or the caster.
/// </summary>
public static class SkillTargetManager
{
    public class SkillTarget
    {
        private BattleCharacter m_Character;

        public SkillTarget(BattleCharacter character)
        {
            m_Character = character;
        }

        public BattleCharacter GetCharacter()
        {
            return m_Character;
        }

        public static List<BattleCharacter> ToCharacterList(List<SkillTarget> targets)
        {
            // A null list gives an empty list rather than null, and the targets keep their order.
            return targets == null ? new List<BattleCharacter>() : targets.Select(x => x.GetCharacter()).ToList();
        }
    }

    public static List<SkillTarget> GetAllPossibleTargets(BattleCharacter caster, Skill skill)
    {
        List<SkillTarget> targets = new List<SkillTarget>();
        if (caster == null || skill == null)
        {
            return targets;
        }

        // Returns just the caster, before the team lookup and the dead-or-alive filter below.
        if (skill.targetType == SkillTargetType.Caster)
        {
            targets.Add(new SkillTarget(caster));
            return targets;
        }

        BattleManager battleManager = BattleManager.Instance();
        List<BattleCharacter> candidates;
        if (skill.targetType == SkillTargetType.Allies)
        {
            candidates = caster.GetAllies();
        }
        else if (battleManager == null)
        {
            // With no battle manager, a skill that targets enemies has no candidates, so the
            // result is empty.
            candidates = new List<BattleCharacter>();
        }
        else
        {
            candidates = caster.isHeroTeam ? battleManager.GetEnemyTeam() : battleManager.GetHeroTeam();
        }

        if (candidates == null)
        {
            return targets;
        }

        // A skill that revives reaches the fallen allies, any other the living.
        bool revives = skill.targetType == SkillTargetType.Allies && skill.staticEffects.Any(x => x != null && x.type == EffectType.Revive);
        // Null entries and units without a character are dropped here, so the taunt check can read
        // x.character unguarded.
        List<BattleCharacter> reachable = candidates.Where(x => x != null && x.character != null && x.character.isDead == revives).ToList();
        if (skill.targetType == SkillTargetType.Enemies && skill.numTargets == 1)
        {
            List<BattleCharacter> taunting = reachable.Where(x => x.character.HasEffect(EffectType.Taunt)).ToList();
            // When no unit taunts, every reachable unit stays; a skill with more than one target
            // ignores taunts.
            if (taunting.Count > 0)
            {
                reachable = taunting;
            }
        }

        targets.AddRange(reachable.Select(x => new SkillTarget(x)));
        return targets;
    }
}
