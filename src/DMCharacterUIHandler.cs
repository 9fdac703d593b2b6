using UnityEngine;

/// <summary>
/// The overhead panel (hp bar, status icons) of one battle unit.
/// </summary>
public class DMCharacterUIHandler : MonoBehaviour
{
    [System.NonSerialized]
    public BattleCharacter battleCharacter;

    public void SetBattleCharacter(BattleCharacter character)
    {
        battleCharacter = character;
        character.currentUIHandler = this;
    }

    public void ClearBattleCharacter()
    {
        if (battleCharacter != null && battleCharacter.currentUIHandler == this)
        {
            battleCharacter.currentUIHandler = null;
        }
        battleCharacter = null;
    }
}
