/*
 * Loads small inline JSON tables into the static store, summon, skill and gacha lookups, then
 * asserts what those lookups return. The TableTest base clears every table and the login time
 * before and after each test, so each test first loads the tables it queries. The event item test
 * also loads a schedule and sets the current time, in that order, before reading the item's state.
 */
using System.Linq;
using Xunit;

public class StoreTableTests : TableTest
{
    /// <summary>
    /// The schedule runs 12:00 to 18:00 with a two hour pre phase. An hour in, the item is in its
    /// event. An hour before the start it is not, so it keeps the table's own visible flag of 1.
    /// </summary>
    [Theory]
    [InlineData(3600, 1, true, true)]
    [InlineData(3600, 0, true, false)]
    [InlineData(-3600, 0, false, true)]
    public void StoreItem_IsAnEventItemOnlyInItsEventsMainPhase(int secondsFromStart, int visibleOverride, bool eventItem, bool visible)
    {
        GSStoreEvent.LoadFromText("[{'id':'se1'}]");
        GSStoreEventItem.LoadFromText("[{'id':'i1','storeEventID':'se1','storeItemID':101,'visibleOverride':" + visibleOverride +
            "},{'id':'i2','storeEventID':'other','storeItemID':102}]");
        GSStoreItems.LoadFromText("[{'id':'101','visible':1},{'id':'102'}]");
        GSSchedule.LoadFromText("[" + Sched("a", "se1", "StoreEvent") + "]");
        SetNow(secondsFromStart);
        GSStoreItems item = GSStoreItems.ByID("101");

        Assert.Equal(eventItem, item.isStoreEventItem);
        Assert.Equal(visible, item.isVisible);
        // At 3600 seconds in, the time left is 21600 - 3600 = 18000. Outside the event it is -1.
        Assert.Equal(eventItem ? 21600f - secondsFromStart : -1f, item.GetTimeLeft());
        Assert.False(GSStoreItems.ByID("102").isStoreEventItem);
    }

    [Fact]
    public void StoreLookups_FirstRowWins_AndAReloadRebuildsTheIndex()
    {
        // Two rows share tab 2 and IAP ID 5: the tab lookup returns both, and the IAP lookup
        // returns the first.
        GSStoreItems.LoadFromText("[{'id':'1','tabID':2,'IAPID':5},{'id':'2','tabID':2,'IAPID':5},{'id':'3','tabID':3}]");
        GSStoreHeroRarityDayLimit.LoadFromText("[{'id':'a','rarityID':3},{'id':'b','rarityID':3}]");
        GSStoreEventItem.LoadFromText("[{'id':'x','bonusText':'+{0}% BONUS','bonusPercent':25},{'id':'y','bonusText':'+{0}% BONUS'}]");

        Assert.Equal(new[] { "1", "2" }, GSStoreItems.ByTabId(2).Select(x => x.id));
        Assert.Null(GSStoreItems.ByTabId(9));
        Assert.Equal("1", GSStoreItems.ByIAPId(5).id);
        Assert.Null(GSStoreItems.ByIAPId(6));
        Assert.Equal("a", GSStoreHeroRarityDayLimit.ByRarity(3).id);
        Assert.Null(GSStoreHeroRarityDayLimit.ByRarity(4));
        Assert.Equal("+25% BONUS", GSStoreEventItem.ByID("x").localizedBonusText);
        Assert.Null(GSStoreEventItem.ByID("y").localizedBonusText);

        // The reload replaces the rows, so both indexes now point only at row 4.
        GSStoreItems.LoadFromText("[{'id':'4','tabID':2,'IAPID':5}]");
        Assert.Equal(new[] { "4" }, GSStoreItems.ByTabId(2).Select(x => x.id));
        Assert.Equal("4", GSStoreItems.ByIAPId(5).id);
    }

    [Fact]
    public void StoreItemSprite_AnAwakenGemRowServesOnlyItsRarity()
    {
        GSStoreItemsprite.LoadFromText("[{'id':'r3','category':5,'rarity':3},{'id':'r4','category':5,'rarity':4}]");

        Assert.Equal("r4", GSStoreItemsprite.GetSprite(new GSItem { category = 5, rarity = 4 }).id);
        // No row exists for rarity 5, and no row of another rarity is used in its place.
        Assert.Null(GSStoreItemsprite.GetSprite(new GSItem { category = 5, rarity = 5 }));
    }

    [Fact]
    public void SummonKey_YieldsTheCharactersOfItsGroup()
    {
        GSCharacter.LoadFromText("[{'id':'c1'},{'id':'c2'}]");
        GSSummonKey.LoadFromText("[{'id':'k1','itemID':50,'summonGroupID':'g1'},{'id':'k2','itemID':51,'summonGroupID':'g2'}," +
            "{'id':'k3','itemID':52,'summonGroupID':'g1'}]");
        GSSummonGroup.LoadFromText("[{'id':'r1','summonGroupID':'g1','characterID':'c1'},{'id':'r2','summonGroupID':'g1','characterID':'ghost'}," +
            "{'id':'r3','summonGroupID':'g2','characterID':'c2'},{'id':'r4','summonGroupID':'g1','characterID':'c2'}," +
            "{'id':'r5','summonGroupID':'g1','characterID':'c2'}]");

        Assert.Equal(new[] { "c1", "c2", "c2" }, GSSummonGroup.CharactersForItemID(50).Select(c => c.id));
        Assert.Equal(new[] { "r3" }, GSSummonGroup.GetSummonGroupsForItemID(51).Select(g => g.id));
        Assert.Null(GSSummonGroup.CharactersForItemID(99));
        // Key k2 comes first because r3, the first group row naming c2, is in g2. Each key appears
        // once.
        Assert.Equal(new[] { "k2", "k1", "k3" }, GSSummonKey.KeysThatSummonHero("c2").Select(k => k.id));
    }

    [Theory]
    [InlineData("c1", "fire", "own")]
    [InlineData("c2", "fire", "shared")]
    [InlineData("c2", "water", null)]
    public void SkillUpgrade_ForTheNextAwakenLevel_OwnRowBeforeTheSharedOne(string characterId, string affinity, string expected)
    {
        GSSkillUpgrade.LoadFromText("[{'id':'shared','rarity':3,'affinity':'fire','awakeLvl':1}," +
            "{'id':'own','rarity':3,'affinity':'fire','awakeLvl':1,'overrideCharacterID':'c1'}," +
            "{'id':'later','rarity':3,'affinity':'fire','awakeLvl':2,'overrideCharacterID':'c2'}]");
        Character character = new Character { id = characterId, affinity = affinity, rarity = 3 };

        Assert.Equal(expected, GSSkillUpgrade.GetNextSkillUpgrade(character)?.id);
    }

    [Fact]
    public void Gacha_BoxByStoreItem_ItsListSortedBySortOrder()
    {
        GSGachaBox.LoadFromText("[{'id':'b1','StoreItem':7}]");
        GSGachaList.LoadFromText("[{'id':'x','BoxID':'b1','sortOrder':2},{'id':'y','BoxID':'b1','sortOrder':1},{'id':'z','BoxID':'b2'}]");

        Assert.False(GSGachaBox.IsGachaBox(8));
        Assert.Equal("b1", GSGachaBox.ByStoreItemID(7).id);
        Assert.Equal(new[] { "y", "x" }, GSGachaList.ByGachaBoxID("b1").Select(l => l.id));
        // An unknown box gives an empty list, where ByTabId and ByIAPId give null.
        Assert.Empty(GSGachaList.ByGachaBoxID("nope"));
    }
}
