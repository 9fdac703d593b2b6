using UnityEngine;

/// <summary>
/// Battle chatter of the units (turn start, wounded, after attacks). Off while s_Enabled is false.
/// </summary>
public class DialogueManager : MonoBehaviour
{
    public static bool s_Enabled = true;
    private static DialogueManager s_Instance;

    public static DialogueManager Get()
    {
        if (s_Instance == null)
        {
            s_Instance = new GameObject("Dialogue Manager").AddComponent<DialogueManager>();
        }
        return s_Instance;
    }

    private void Awake()
    {
        s_Instance = this;
    }

    public void TurnStarting()
    {
    }

    public void ActionStarting()
    {
    }

    public void CharacterWounded(BattleCharacter character)
    {
    }

    public void OffensiveActionFinished(BattleCharacter attacker, BattleCharacter target)
    {
    }

    public void DefensiveActionFinished(BattleCharacter caster, BattleCharacter target)
    {
    }
}
