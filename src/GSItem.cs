/*
 * One item of the item table (see DB.ItemDB): its id, category (an ItemCategory as int), rarity,
 * image and localized name and description.
 */
using Newtonsoft.Json;

[System.Serializable]
public class GSItem : GSStaticData<GSItem>
{
    /// <summary>
    /// Category numbers for callers that count items by category.
    /// </summary>
    public static class Item_Type
    {
        public const int SummonKeys = (int)ItemCategory.SummonKey;
    }

    public int ID;
    public int category;
    public int rarity;
    public string img;
    /// <summary>
    /// Localization keys of the name and description.
    /// </summary>
    public string displayName;
    public string displayDescription;

    [JsonIgnore]
    public string localizedDisplayName
    {
        get { return LocUtil.Localize(displayName); }
    }

    [JsonIgnore]
    public string localizedDisplayDescription
    {
        get { return LocUtil.Localize(displayDescription); }
    }
}
