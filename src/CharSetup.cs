using UnityEngine;

/// <summary>
/// Builds the scene object of one battle unit: a BattleCharacter root with its model child
/// (BattleChar, DeathEffects2, CPUController).
/// </summary>
public class CharSetup
{
    public BattleCharacter CreateBattleCharacter(Character character, Transform startingPos, bool isHeroTeam, int teamIndex)
    {
        GameObject root = new GameObject("char " + character.id);
        BattleCharacter battleCharacter = root.AddComponent<BattleCharacter>();
        GameObject model = new GameObject("model");
        model.transform.SetParent(root.transform, false);
        BattleChar battleChar = model.AddComponent<BattleChar>();
        DeathEffects2 deathEffects = model.AddComponent<DeathEffects2>();
        battleCharacter.battleChar = battleChar;
        battleCharacter.deathHandler = deathEffects;
        battleChar.battleCharacter = battleCharacter;
        battleCharacter.cpuController = root.AddComponent<CPUController>();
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
        return battleCharacter;
    }
}
