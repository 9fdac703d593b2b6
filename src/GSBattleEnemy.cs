using System.Collections.Generic;

/// <summary>
/// One enemy of a battle wave: which GSCharacter it is and at what experience and rank.
/// </summary>
[System.Serializable]
public class GSBattleEnemy : GSStaticData<GSBattleEnemy>
{
    public int battleID;
    public int wave;
    /// <summary>GSCharacter id of the enemy.</summary>
    public string enemyID;
    public int exp;
    public int rank;
    public BossType bossType;
    /// <summary>Wave at which the enemy enters; 0 for the wave's start.</summary>
    public int entersOnWave;

    private static Dictionary<int, List<GSBattleEnemy>> s_ByBattleID = new Dictionary<int, List<GSBattleEnemy>>();

    protected override void OnClearStaticCache()
    {
        base.OnClearStaticCache();
        s_ByBattleID.Clear();
    }

    /// <summary>
    /// The battle's enemy rows in table order; empty for an unknown battle.
    /// </summary>
    public static List<GSBattleEnemy> ByBattleID(int battleID)
    {
        if (s_ByBattleID.Count <= 0)
        {
            foreach (GSBattleEnemy enemy in GSStaticData<GSBattleEnemy>.data.Values)
            {
                if (!s_ByBattleID.ContainsKey(enemy.battleID))
                {
                    s_ByBattleID[enemy.battleID] = new List<GSBattleEnemy>();
                }
                s_ByBattleID[enemy.battleID].Add(enemy);
            }
        }
        List<GSBattleEnemy> enemies;
        return s_ByBattleID.TryGetValue(battleID, out enemies) ? enemies : new List<GSBattleEnemy>();
    }

    /// <summary>
    /// The battle's enemies as new characters, grouped by wave in wave order. Rows whose
    /// character is unknown are skipped.
    /// </summary>
    public static Dictionary<int, List<Character>> GetBattleEnemies(int battleID)
    {
        SortedDictionary<int, List<Character>> waves = new SortedDictionary<int, List<Character>>();
        foreach (GSBattleEnemy enemy in ByBattleID(battleID))
        {
            GSCharacter template = GSCharacter.ByID(enemy.enemyID);
            if (template == null)
            {
                continue;
            }
            Character character = Character.FromCharacter(template, enemy.exp, enemy.rank, -1, null, -1f, enemy.bossType, enemy.entersOnWave);
            character.battleEnemyID = enemy.id;
            if (!waves.ContainsKey(enemy.wave))
            {
                waves[enemy.wave] = new List<Character>();
            }
            waves[enemy.wave].Add(character);
        }
        return new Dictionary<int, List<Character>>(waves);
    }
}
