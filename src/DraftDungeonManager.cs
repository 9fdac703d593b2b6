using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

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
    /// Skill cooldowns of the drafted heroes at the end of their last battle, by unitID, in
    /// activeSkills order.
    /// </summary>
    private Dictionary<int, List<int>> m_Cooldowns = new Dictionary<int, List<int>>();

    /// <summary>
    /// Index (from 0) of the battle the run is at.
    /// </summary>
    public int GetBattleIndex()
    {
        return m_DungeonInfo != null ? m_DungeonInfo.battleIndex : 0;
    }

    /// <summary>
    /// The battle the run is at.
    /// </summary>
    public int GetBattleID()
    {
        return m_DungeonInfo.battleIDs[GetBattleIndex() % m_DungeonInfo.battleIDs.Length];
    }

    /// <summary>
    /// The stored state (hp fraction) of a drafted hero, or null.
    /// </summary>
    public ServerObjects.DungeonUnit GetCharacter(int unitID)
    {
        return GetUnits().Find(x => x.unitID == unitID);
    }

    /// <summary>
    /// The heroes drafted for the run: the player's own unit when it has it, else a new one.
    /// </summary>
    public List<Character> GetDraftList()
    {
        List<Character> characters = new List<Character>();
        foreach (ServerObjects.DungeonUnit unit in GetUnits())
        {
            Character character = null;
            if (BlitzHelper.currentUser != null && BlitzHelper.currentUser.units != null)
            {
                BlitzHelper.currentUser.units.TryGetValue(unit.unitID, out character);
            }
            if (character == null && GSStaticData<GSCharacter>.IDExists(unit.characterID))
            {
                character = Character.FromCharacter(GSStaticData<GSCharacter>.ByID(unit.characterID), 0, 1, unit.unitID);
            }
            if (character != null)
            {
                characters.Add(character);
            }
        }
        return characters;
    }

    /// <summary>
    /// The heroes that can still be drafted: the drafted ones that are alive and not in the
    /// battle's team; initial is true for the draft at the start of a run.
    /// </summary>
    public List<Character> GenerateAvailableDraftList(bool initial = false)
    {
        List<Character> team = BattleInitData.heroes ?? new List<Character>();
        return GetDraftList().FindAll(x =>
        {
            ServerObjects.DungeonUnit unit = GetCharacter(x.unitID);
            return (unit == null || unit.hpPct > 0f) && !team.Exists(y => y.unitID == x.unitID);
        });
    }

    public void ApplyCooldowns(IDictionary<int, BattleCharacter> heroes)
    {
        foreach (BattleCharacter hero in heroes.Values)
        {
            List<int> cooldowns;
            if (hero != null && m_Cooldowns.TryGetValue(hero.character.unitID, out cooldowns))
            {
                for (int i = 0; i < hero.activeSkills.Count && i < cooldowns.Count; i++)
                {
                    hero.activeSkills[i].currentCooldown = cooldowns[i];
                }
            }
        }
    }

    /// <summary>
    /// Stores the hero's hp fraction for the rest of the run.
    /// </summary>
    public void UpdateBattleCharacter(BattleCharacter battleCharacter)
    {
        JObject entry = m_DungeonInfo != null && m_DungeonInfo.draft != null
            ? m_DungeonInfo.draft.OfType<JObject>().FirstOrDefault(x => (int?)x["unitID"] == battleCharacter.character.unitID) : null;
        if (entry != null)
        {
            entry["hpPct"] = battleCharacter.character.maxHP > 0f ? battleCharacter.character.hp / battleCharacter.character.maxHP : 0f;
        }
    }

    /// <summary>
    /// Stores each hero's hp and cooldowns for the next battle; a win moves the run on.
    /// </summary>
    public void CompleteBattle(IDictionary<int, BattleCharacter> heroes, bool won)
    {
        foreach (BattleCharacter hero in heroes.Values)
        {
            if (hero != null)
            {
                UpdateBattleCharacter(hero);
                m_Cooldowns[hero.character.unitID] = hero.activeSkills.ConvertAll(x => x.currentCooldown);
            }
        }
        if (won && m_DungeonInfo != null)
        {
            m_DungeonInfo.battleIndex++;
        }
    }

    private List<ServerObjects.DungeonUnit> GetUnits()
    {
        return m_DungeonInfo != null && m_DungeonInfo.draft != null
            ? m_DungeonInfo.draft.ToObject<List<ServerObjects.DungeonUnit>>() : new List<ServerObjects.DungeonUnit>();
    }
}
