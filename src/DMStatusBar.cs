using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The effect icons of a battle character's status bar; effects a cleanse would remove can be
/// marked.
/// </summary>
public class DMStatusBar : MonoBehaviour
{
    private BattleCharacter m_BattleCharacter;
    private List<Effect> m_PotentialCleanse = new List<Effect>();

    public void SetBattleCharacter(BattleCharacter battleCharacter)
    {
        m_BattleCharacter = battleCharacter;
        ClearPotentialCleanse();
    }

    public void DisplayPotentialCleanse(List<Effect> effects)
    {
        m_PotentialCleanse = new List<Effect>(effects);
    }

    public void ClearPotentialCleanse()
    {
        m_PotentialCleanse.Clear();
    }
}
