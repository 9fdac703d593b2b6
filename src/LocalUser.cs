using System.Collections.Generic;
using ServerObjects;

/// <summary>
/// The signed-in player as the login reply describes it: account, currencies, items, heroes, keys,
/// pets, quests, guild and event progress. Kept in BlitzHelper.currentUser and updated as replies
/// come in.
/// </summary>
public class LocalUser
{
    /// <summary>
    /// Resources a purchase can need. The values are the currency ids of the currency table (gold is
    /// the crown currency).
    /// </summary>
    public enum UserResoureType
    {
        none = 0,
        gold = 1,
        coins = 2
    }

    public int ID { get; set; }
    public long exp;
    public Dictionary<int, long> currency;
    public Dictionary<int, int> items;
    public Dictionary<int, Character> units;
    public Dictionary<int, int> keys;
    public Dictionary<int, DataUsedStamina> stamina;
    public Dictionary<int, Pet> pets;
    public Dictionary<int, Dictionary<int, int>> classFriendships = new Dictionary<int, Dictionary<int, int>>();
    public int[] pvpDefenders;
    public int pvpTrophies;
    public int pvpKills;
    public long pvpChestTimestamp;
    public ActiveQuest[] activeQuests;
    public DailyShopHero dailyShopHero;
    public DailyHeroPiece dailyHeroPieces;
    public DailyHeroPieceNew[] dailyHeroPiecesNew;
    public int[] abTestGroups;
    public long creationTimestamp;
    public Dictionary<string, ProgressionEventProgress> progressionEventProgress;
    public int avatarID;
    public Guild guild;
    public int guildId;
    public int guildChatUpdateTime;
    public int guildActivityLogUpdateTime;
    public profileStatsObj stats;
    public Dictionary<string, TieredGachaProgress> m_TieredGachaProgress;

    private string m_Username;
    private string m_Password;
    private List<GuildGift> m_GuildGifts;

    public LocalUser(int id, string username, string password, long exp, Dictionary<int, long> currency,
        Dictionary<int, int> items, Dictionary<int, Character> units, Dictionary<int, int> keys,
        Dictionary<int, DataUsedStamina> stamina, Dictionary<int, Pet> pets, int[] pvpDefenders, int pvpTrophies,
        int pvpKills, long pvpChestTimestamp, ActiveQuest[] activeQuests, DailyShopHero dailyShopHero,
        DailyHeroPiece dailyHeroPieces, DailyHeroPieceNew[] dailyHeroPiecesNew, int[] abTestGroups,
        long creationTimestamp, Dictionary<string, ProgressionEventProgress> progressionEventProgress,
        GuildInfo guildInfo, int guildChatUpdateTime, int guildActivityLogUpdateTime, profileStatsObj stats,
        Dictionary<string, TieredGachaProgress> tieredGachaProgress, List<GuildGift> guildGifts)
    {
        ID = id;
        m_Username = username;
        m_Password = password;
        this.exp = exp;
        this.currency = currency ?? new Dictionary<int, long>();
        this.items = items ?? new Dictionary<int, int>();
        this.units = units ?? new Dictionary<int, Character>();
        this.keys = keys ?? new Dictionary<int, int>();
        this.stamina = stamina ?? new Dictionary<int, DataUsedStamina>();
        this.pets = pets ?? new Dictionary<int, Pet>();
        this.pvpDefenders = pvpDefenders;
        this.pvpTrophies = pvpTrophies;
        this.pvpKills = pvpKills;
        this.pvpChestTimestamp = pvpChestTimestamp;
        this.activeQuests = activeQuests;
        this.dailyShopHero = dailyShopHero;
        this.dailyHeroPieces = dailyHeroPieces;
        this.dailyHeroPiecesNew = dailyHeroPiecesNew;
        this.abTestGroups = abTestGroups;
        this.creationTimestamp = creationTimestamp;
        this.progressionEventProgress = progressionEventProgress ?? new Dictionary<string, ProgressionEventProgress>();
        if (guildInfo != null)
        {
            guild = new Guild();
            guild.PopulateFromGuildInfo(guildInfo);
            guildId = guildInfo.guildID;
        }
        this.guildChatUpdateTime = guildChatUpdateTime;
        this.guildActivityLogUpdateTime = guildActivityLogUpdateTime;
        this.stats = stats;
        m_TieredGachaProgress = tieredGachaProgress ?? new Dictionary<string, TieredGachaProgress>();
        m_GuildGifts = guildGifts ?? new List<GuildGift>();
    }

    public string GetUsername()
    {
        return m_Username;
    }


    public int GetLevel()
    {
        return DB.AccountLevelDB.GetAccountLevel(exp);
    }

    public bool HasKey(int key)
    {
        return keys.ContainsKey(key);
    }

    /// <summary>
    /// True when the user holds at least the given quantity of every item.
    /// </summary>
    public bool HasItems(Dictionary<int, int> required)
    {
        foreach (KeyValuePair<int, int> item in required)
        {
            int held;
            if (!items.TryGetValue(item.Key, out held) || held < item.Value)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Adds the items a server reply says were added (none when null).
    /// </summary>
    public void AddItems(ServerObjects.itemsAddedObj[] added)
    {
        if (added == null)
        {
            return;
        }
        foreach (ServerObjects.itemsAddedObj item in added)
        {
            int held;
            items.TryGetValue(item.itemID, out held);
            items[item.itemID] = held + item.quantity;
        }
    }

    /// <summary>
    /// The number of items held whose category is the one given.
    /// </summary>
    public int GetItemCategoryCount(int category)
    {
        int count = 0;
        foreach (KeyValuePair<int, int> item in items)
        {
            GSItem staticItem = DB.ItemDB.GetItem(item.Key);
            if (staticItem != null && staticItem.category == category)
            {
                count += item.Value;
            }
        }
        return count;
    }

    public Character GetUnitByClassID(int classID)
    {
        foreach (Character unit in units.Values)
        {
            if (unit.classID == classID)
            {
                return unit;
            }
        }
        return null;
    }

    /// <summary>
    /// The affinity gathered from classA towards classB; 0 when none.
    /// </summary>
    public int GetFriendshipLevel(int classA, int classB)
    {
        Dictionary<int, int> friends;
        int affinity;
        if (classFriendships.TryGetValue(classA, out friends) && friends.TryGetValue(classB, out affinity))
        {
            return affinity;
        }
        return 0;
    }

    /// <summary>
    /// True when the user holds at least amount of the resource. With showPopup, a shortfall opens the
    /// shop on that currency.
    /// </summary>
    public bool UserHasResources(UserResoureType type, int amount, bool showPopup = false)
    {
        if (type == UserResoureType.none)
        {
            return true;
        }
        long held;
        currency.TryGetValue((int)type, out held);
        if (held >= amount)
        {
            return true;
        }
        if (showPopup)
        {
            VillageManager.Instance.ButtonShopCurrencies(type);
        }
        return false;
    }

    /// <summary>
    /// A daily store item can be claimed while its event runs; the server refuses a second claim on
    /// the same day.
    /// </summary>
    public bool IsStoreEventItemAvailable(StoreEvent storeEvent, GSStoreEventItem storeEventItem)
    {
        return storeEvent != null && storeEventItem != null;
    }

    // Guild gifts

    public List<GuildGift> GuildGifts
    {
        get { return m_GuildGifts; }
    }

    public int GuildGiftsCount()
    {
        return m_GuildGifts.Count;
    }

    public void SetGuildGifts(List<GuildGift> gifts)
    {
        m_GuildGifts = gifts ?? new List<GuildGift>();
    }

    public void RemoveGift(GuildGift gift)
    {
        m_GuildGifts.Remove(gift);
    }

    public void RemoveGifts(string giftID)
    {
        m_GuildGifts.RemoveAll(x => x.giftId == giftID);
    }
}
