using UnityEngine;

/// <summary>
/// Builds the scene object of one battle unit: a BattleCharacter root carrying its model's
/// BattleChar, DeathEffects2 and CPUController. Its name (set by BattleCharacter.init) gets the
/// team slot, so a tap can name it: "char barbarian H0" (hero slot 0), "char blob E1.2" (wave 1,
/// slot 2).
/// </summary>
public class CharSetup
{
    public BattleCharacter CreateBattleCharacter(Character character, Transform startingPos, bool isHeroTeam, int teamIndex, int wave = 0)
    {
        // The model's components come first, so BattleCharacter.Awake finds them.
        GameObject root = new GameObject(character.id, typeof(BattleChar), typeof(DeathEffects2), typeof(CPUController));
        BattleCharacter battleCharacter = root.AddComponent<BattleCharacter>();
        battleCharacter.cpuController = root.GetComponent<CPUController>();
        battleCharacter.cpuController.battleCharacter = battleCharacter;

        battleCharacter.character = character;
        battleCharacter.teamIndex = teamIndex;
        battleCharacter.startingPos = startingPos;
        if (startingPos != null)
        {
            root.transform.position = startingPos.position;
            root.transform.rotation = startingPos.rotation;
        }
        battleCharacter.init(isHeroTeam);
        root.name += isHeroTeam ? " H" + teamIndex : " E" + wave + "." + teamIndex;
        return battleCharacter;
    }
}
