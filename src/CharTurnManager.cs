using System.Collections.Generic;
using System.Linq;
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
    // Rounds of this wave whose first turn has started, and the index of the last turn started.
    private int m_RoundsBegun;
    private int m_LastTurnIndex = -1;

    /// <summary>
    /// The round being played; before the wave's first turn, or once no living unit is left to
    /// play after the last turn, the round about to start (what BattleManager.OnRoundStart reads).
    /// </summary>
    public int currentRound
    {
        get
        {
            bool roundOver = m_RoundsBegun == 0 || !sortedCharacters.Skip(m_LastTurnIndex + 1).Any(x => x != null && !x.character.isDead);
            return roundOver ? m_RoundsBegun + 1 : m_RoundsBegun;
        }
    }

    /// <summary>
    /// Takes the wave's units (heroes and this wave's enemies) in turn order, before round 1.
    /// </summary>
    public void OnWaveStart(List<BattleCharacter> characters)
    {
        sortedCharacters = new List<BattleCharacter>(characters);
        sortedCharacters.Sort();
        activeCharacterIndex = -1;
        activeCharacter = null;
        m_RoundsBegun = 0;
        m_LastTurnIndex = -1;
    }

    /// <summary>
    /// Starts the turn of the unit at index. The first turn of a round, whoever plays it, begins the
    /// round: the slots from index on (those before hold only the fallen) are sorted again so that
    /// speed changes and GoFirst gained in the last round count, the fallen last.
    /// </summary>
    public void StartTurn(int index)
    {
        if (m_RoundsBegun == 0 || index <= m_LastTurnIndex)
        {
            m_RoundsBegun++;
            sortedCharacters.Sort(index, sortedCharacters.Count - index, Comparer<BattleCharacter>.Create((a, b) => IsDown(a) != IsDown(b) ? IsDown(a).CompareTo(IsDown(b)) : IsDown(a) ? 0 : a.CompareTo(b)));
        }
        m_LastTurnIndex = index;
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

    // A fallen unit, or a slot emptied by RemoveCharacter.
    private static bool IsDown(BattleCharacter unit)
    {
        return unit == null || unit.character.isDead;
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
        m_RoundsBegun = 0;
        m_LastTurnIndex = -1;
        if (indicatorManager != null)
        {
            indicatorManager.CleanUp();
        }
    }
}
