using UnityEngine;

/// <summary>
/// Drives scripted (cut-scene) battles; while s_ScriptedBattle is set, BattleManager only
/// initializes.
/// </summary>
public class BattleScripter : MonoBehaviour
{
    public static bool s_ScriptedBattle = false;
}
