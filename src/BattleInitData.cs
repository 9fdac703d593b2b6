using System.Collections.Generic;
using ServerObjects;

/// <summary>
/// What the next battle is: map, teams, mode and the server data that came with it. Set by the
/// menus that start a battle and read by BattleManager; Reset clears it.
/// </summary>
public static class BattleInitData
{
    /// <summary>
    /// Story ids to play at a wave's start and end in an event battle.
    /// </summary>
    public class EventStory
    {
        public int startId;
        public int endId;
    }

    public static List<Character> heroes;
    public static List<Character[]> enemies;
    public static DB.MapDB.MapItem map;
    public static string mapID;
    public static GameMode gameMode;
    public static bool draftDungeon;
    public static bool tournament;
    public static bool isBattleTest;
    public static bool fullAIOverride;
    public static bool battleCanceled;
    public static bool lastBattleWon;
    public static bool battleHasBeenBeatenBefore;
    public static int pvpID;
    public static string areaName;
    public static string levelName;
    public static string battleOverKey;
    public static Dictionary<int, EventStory> eventStories = new Dictionary<int, EventStory>();
    public static GuildInfo playerGuildTitanInfo;
    public static TitanListData opponentGuildTitanInfo;
    public static pvpOppData pvpOpponentData;
    public static List<pvpOppData> potentialOpponentsData;
    public static Dictionary<int, int> stealTokenCounts;

    private static int s_BattleID = -1;

    public static int GetBattleID()
    {
        return s_BattleID;
    }

    public static void SetBattleID(int battleID)
    {
        s_BattleID = battleID;
    }

    public static void Reset()
    {
        heroes = null;
        enemies = null;
        map = null;
        mapID = null;
        gameMode = default(GameMode);
        draftDungeon = false;
        tournament = false;
        isBattleTest = false;
        fullAIOverride = false;
        battleCanceled = false;
        lastBattleWon = false;
        battleHasBeenBeatenBefore = false;
        pvpID = 0;
        areaName = null;
        levelName = null;
        battleOverKey = null;
        eventStories = new Dictionary<int, EventStory>();
        playerGuildTitanInfo = null;
        opponentGuildTitanInfo = null;
        pvpOpponentData = null;
        potentialOpponentsData = null;
        stealTokenCounts = null;
        s_BattleID = -1;
    }
}
