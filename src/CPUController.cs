using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Picks an action for a unit that the computer plays (enemies, auto battle): the first usable
/// skill, preferring ones marked aiUsable, at a random possible target. It calls
/// BattleManager.UseSkill at once.
/// </summary>
public class CPUController : MonoBehaviour
{
    [System.NonSerialized]
    public BattleCharacter battleCharacter;

    public void startCPUTurn()
    {
        BattleCharacter unit = battleCharacter != null ? battleCharacter : GetComponent<BattleCharacter>();
        BattleManager battleManager = BattleManager.Instance();
        if (unit == null || battleManager == null)
        {
            return;
        }

        List<Skill> usable = unit.activeSkills.Where(x => x.IsUseable() && x.isEnabled).ToList();
        List<Skill> ordered = usable.Where(x => x.aiUsable).Reverse().Concat(usable.Where(x => !x.aiUsable)).ToList();
        foreach (Skill skill in ordered)
        {
            List<BattleCharacter> targets = SkillTargetManager.SkillTarget.ToCharacterList(SkillTargetManager.GetAllPossibleTargets(unit, skill));
            if (targets.Count > 0)
            {
                BattleCharacter target = targets[Random.Range(0, targets.Count)];
                unit.selectedSkill = skill;
                Debug.Log("CPU turn: " + unit.name + " uses " + skill.displayName + " on " + target.name);
                battleManager.UseSkill(unit, target, skill);
                return;
            }
        }
    }
}
