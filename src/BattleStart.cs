using System;
using System.Collections.Generic;
using ServerObjects;

/// <summary>
/// Starts battles: fills BattleInitData for an arena or tournament match and enters the battle
/// scene, or registers a battle start with the server.
/// </summary>
public static class BattleStart
{
    /// <summary>
    /// An arena match against the opponent on the arena map (GSProperties "pvp map id"); the
    /// enemies form one wave.
    /// </summary>
    public static void StartMultBattle(List<Character> heroes, List<Character> enemies, Dictionary<int, int> stealTokenCounts, int pvpID, pvpOppData opponent)
    {
        SetUpVersus(heroes, enemies, stealTokenCounts, opponent);
        BattleInitData.pvpID = pvpID;
        BattleInitData.tournament = false;
        BattleInitData.gameMode = GameMode.PVP;
        BattleInitData.mapID = GSProperties.ByIdAsString("pvp map id");
        BattleInitData.map = DB.MapDB.getMap(BattleInitData.mapID);
        Singleton<PreBattleClearManager>.Instance.EnterBattle();
    }

    /// <summary>
    /// A tournament match on the tournament's map.
    /// </summary>
    public static void StartTournamentBattle(List<Character> heroes, List<Character> enemies, Dictionary<int, int> stealTokenCounts, pvpOppData opponent, string mapID)
    {
        SetUpVersus(heroes, enemies, stealTokenCounts, opponent);
        BattleInitData.pvpID = 0;
        BattleInitData.tournament = true;
        BattleInitData.gameMode = GameMode.Tournament;
        BattleInitData.mapID = mapID;
        BattleInitData.map = DB.MapDB.getMap(mapID);
        Singleton<PreBattleClearManager>.Instance.EnterBattle();
    }

    /// <summary>
    /// A map mission: the server registers the start, then the battle's waves are fought on its
    /// map, as a draft dungeon's battle when draftDungeon is set. A refused start stays on the picker.
    /// </summary>
    public static void StartPveBattle(int battleID, List<Character> heroes, bool draftDungeon = false)
    {
        List<int> unitIDs = heroes.ConvertAll(c => c.unitID);
        BattleStartAuthentication(battleID, unitIDs, delegate
        {
            DB.BattleDB.BattleDBItem battle = DB.BattleDB.GetBattleByID(battleID);
            BattleInitData.heroes = heroes;
            BattleInitData.enemies = new List<Character[]>();
            foreach (List<Character> wave in GSBattleEnemy.GetBattleEnemies(battleID).Values)
            {
                BattleInitData.enemies.Add(wave.ToArray());
            }
            BattleInitData.map = DB.MapDB.getMap(battle.mapID.ToString());
            BattleInitData.SetBattleID(battleID);
            BattleInitData.levelName = battle.localizedDisplayName;
            BattleInitData.areaName = DB.BattleDB.s_BattleZones.ContainsKey(battle.zoneID) ? DB.BattleDB.s_BattleZones[battle.zoneID].localizedName : battle.localizedDisplayName;
            BattleInitData.isBattleTest = false;
            BattleInitData.gameMode = draftDungeon ? GameMode.DraftDungeon : GameMode.Campaign;
            BattleInitData.draftDungeon = draftDungeon;
            Singleton<PreBattleClearManager>.Instance.EnterBattle();
        });
    }

    private static void SetUpVersus(List<Character> heroes, List<Character> enemies, Dictionary<int, int> stealTokenCounts, pvpOppData opponent)
    {
        BattleInitData.heroes = heroes;
        BattleInitData.enemies = new List<Character[]>() { enemies.ToArray() };
        BattleInitData.stealTokenCounts = stealTokenCounts;
        BattleInitData.pvpOpponentData = opponent;
        BattleInitData.draftDungeon = false;
    }

    /// <summary>
    /// Tells the server the battle starts with these units; onStarted runs when it accepts,
    /// onFailed when it refuses.
    /// </summary>
    public static void BattleStartAuthentication(int battleID, List<int> unitIDs, Action onStarted = null, Action onFailed = null)
    {
        ServerManager.Instance.SendMSG_battleStart(battleID, unitIDs, delegate(ServerObj_Response resp)
        {
            if (resp != null && resp.success)
            {
                if (onStarted != null)
                {
                    onStarted();
                }
            }
            else if (onFailed != null)
            {
                onFailed();
            }
        });
    }
}
