using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the turn order of the current wave (sorted by BattleCharacter.CompareTo), the active
/// character and the round count, and moves the turn indicator.
/// </summary>
public class CharTurnManager : MonoBehaviour
{
    public CharIndicatorManager indicatorManager;

    [System.NonSerialized]
    public BattleCharacter activeCharacter;
    [System.NonSerialized]
    public int activeCharacterIndex = -1;
    [System.NonSerialized]
    public List<BattleCharacter> sortedCharacters = new List<BattleCharacter>();
    [System.NonSerialized]
    public int currentRound = 0;

    /// <summary>
    /// Takes the wave's units (heroes and this wave's enemies) in turn order, from round 0.
    /// </summary>
    public void OnWaveStart(List<BattleCharacter> characters)
    {
        sortedCharacters = new List<BattleCharacter>(characters);
        sortedCharacters.Sort();
        activeCharacterIndex = -1;
        activeCharacter = null;
        currentRound = 0;
    }

    /// <summary>
    /// Starts the turn of the unit at index; index 0 begins a new round, in an order sorted again so
    /// that speed changes and GoFirst gained in the last round count (the fallen go last).
    /// </summary>
    public void StartTurn(int index)
    {
        if (index == 0)
        {
            currentRound++;
            sortedCharacters.RemoveAll(x => x == null);
            sortedCharacters.Sort((a, b) => a.character.isDead != b.character.isDead ? a.character.isDead.CompareTo(b.character.isDead) : a.CompareTo(b));
        }
        activeCharacterIndex = index;
        activeCharacter = sortedCharacters[index];
        if (indicatorManager != null)
        {
            indicatorManager.addIndicator(activeCharacter);
        }
    }

    /// <summary>
    /// Moves to the next living unit; true when that wraps around to a new round (the order is
    /// sorted again then).
    /// </summary>
    public bool UpdateTurnIndex()
    {
        bool newRound = false;
        for (int tries = 0; tries <= sortedCharacters.Count; tries++)
        {
            activeCharacterIndex++;
            if (activeCharacterIndex >= sortedCharacters.Count)
            {
                activeCharacterIndex = 0;
                newRound = true;
                sortedCharacters.RemoveAll(x => x == null);
                sortedCharacters.Sort();
                if (sortedCharacters.Count == 0)
                {
                    break;
                }
            }
            BattleCharacter candidate = sortedCharacters[activeCharacterIndex];
            if (candidate != null && !candidate.character.isDead)
            {
                break;
            }
        }
        return newRound;
    }

    /// <summary>
    /// Starts the turn that UpdateTurnIndex chose.
    /// </summary>
    public void StartNextTurn()
    {
        if (activeCharacterIndex < 0 || activeCharacterIndex >= sortedCharacters.Count)
        {
            return;
        }
        StartTurn(activeCharacterIndex);
    }

    public void AddCharacter(BattleCharacter character)
    {
        if (!sortedCharacters.Contains(character))
        {
            sortedCharacters.Add(character);
        }
    }

    /// <summary>
    /// The slot is emptied, not removed, so the indexes of a running round stay valid.
    /// </summary>
    public void RemoveCharacter(BattleCharacter character)
    {
        int index = sortedCharacters.IndexOf(character);
        if (index >= 0)
        {
            sortedCharacters[index] = null;
        }
        if (activeCharacter == character)
        {
            activeCharacter = null;
        }
    }

    public void CleanUp()
    {
        sortedCharacters.Clear();
        activeCharacter = null;
        activeCharacterIndex = -1;
        currentRound = 0;
        if (indicatorManager != null)
        {
            indicatorManager.CleanUp();
        }
    }
}
