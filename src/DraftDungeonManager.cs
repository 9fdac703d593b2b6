using System.Collections.Generic;

/// <summary>
/// The player's draft dungeon run: the dungeon state sent at login (DungeonInfo), the drafted
/// heroes and their carried-over hp and cooldowns between battles. RankList is one row of the
/// weekly draft dungeon leaderboard.
/// </summary>
public class DraftDungeonManager : Singleton<DraftDungeonManager>
{
    /// <summary>
    /// A player's rank and score (battles won) on the weekly leaderboard and the reward that rank
    /// earns. A score of 0 means not on the leaderboard.
    /// </summary>
    public class RankList
    {
        public int m_Rank;
        public int m_Score;
        public GSDraftDungeonWeeklyReward m_Reward;
    }

    private DungeonInfo m_DungeonInfo;

    public void Initialize(DungeonInfo dungeonInfo)
    {
        m_DungeonInfo = dungeonInfo;
    }

    /// <summary>
    /// Without dungeon info from login the dungeon is not open.
    /// </summary>
    public bool IsLocked()
    {
        return m_DungeonInfo == null;
    }

    /// <summary>
    /// Index (from 0) of the battle the run is at.
    /// </summary>
    public int GetBattleIndex()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// The stored state (hp fraction) of a drafted hero, or null.
    /// </summary>
    public ServerObjects.DungeonUnit GetCharacter(int unitID)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// The heroes drafted for the run.
    /// </summary>
    public List<Character> GetDraftList()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// The heroes that can still be drafted; initial is true for the draft at the start of a run.
    /// </summary>
    public List<Character> GenerateAvailableDraftList(bool initial = false)
    {
        throw new System.NotImplementedException();
    }

    public void ApplyCooldowns(IDictionary<int, BattleCharacter> heroes)
    {
        throw new System.NotImplementedException();
    }

    public void UpdateBattleCharacter(BattleCharacter battleCharacter)
    {
        throw new System.NotImplementedException();
    }

    public void CompleteBattle(IDictionary<int, BattleCharacter> heroes, bool won)
    {
        throw new System.NotImplementedException();
    }
}
