using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// Item lookups by integer ID over the GSItem, GSItemAttributes and DailyItemReward tables.
    /// </summary>
    public static class ItemDB
    {
        /// <summary>
        /// One day of a daily-reward track.
        /// </summary>
        [System.Serializable]
        public class DailyItemReward : GSStaticData<DailyItemReward>
        {
            public int dailyRewardID;
            public int day;
            public int itemID;
            public int isBonus;
        }

        private static Dictionary<int, GSItem> s_Items;
        private static Dictionary<int, List<GSItemAttributes>> s_Attributes;

        /// <summary>
        /// Null for an unknown item.
        /// </summary>
        public static GSItem GetItem(int itemID)
        {
            if (s_Items == null)
            {
                s_Items = IDIndex.Of<GSItem>(item => item.ID);
            }
            GSItem found;
            return s_Items.TryGetValue(itemID, out found) ? found : null;
        }

        /// <summary>
        /// The item's attribute rows, empty when it has none.
        /// </summary>
        public static List<GSItemAttributes> GetItemAttributes(int itemID)
        {
            if (s_Attributes == null)
            {
                s_Attributes = new Dictionary<int, List<GSItemAttributes>>();
                foreach (GSItemAttributes attribute in GSStaticData<GSItemAttributes>.data.Values)
                {
                    if (!s_Attributes.ContainsKey(attribute.itemID))
                    {
                        s_Attributes[attribute.itemID] = new List<GSItemAttributes>();
                    }
                    s_Attributes[attribute.itemID].Add(attribute);
                }
            }
            List<GSItemAttributes> attributes;
            return s_Attributes.TryGetValue(itemID, out attributes) ? attributes : new List<GSItemAttributes>();
        }

        /// <summary>
        /// The track's days in day order; null when the track has none.
        /// </summary>
        public static List<DailyItemReward> GetDailyRewards(int dailyRewardID)
        {
            List<DailyItemReward> rewards = new List<DailyItemReward>();
            foreach (DailyItemReward reward in GSStaticData<DailyItemReward>.data.Values)
            {
                if (reward.dailyRewardID == dailyRewardID)
                {
                    rewards.Add(reward);
                }
            }
            rewards.Sort((a, b) => a.day.CompareTo(b.day));
            return rewards.Count > 0 ? rewards : null;
        }

        /// <summary>
        /// How many times each item ID occurs in a flattened item list.
        /// </summary>
        public static Dictionary<int, int> ItemCounts(List<GSItem> items)
        {
            Dictionary<int, int> counts = new Dictionary<int, int>();
            foreach (GSItem item in items)
            {
                int count;
                counts.TryGetValue(item.ID, out count);
                counts[item.ID] = count + 1;
            }
            return counts;
        }

        /// <summary>
        /// The sprite name of the item's icon; the big icon uses the same sprite.
        /// </summary>
        public static string LoadSpriteImageName(int itemID, bool bigImage = false)
        {
            GSItem item = GetItem(itemID);
            return item != null ? item.img : Core.Str.EMPTY;
        }

        /// <summary>
        /// A currency item shows its own icon.
        /// </summary>
        public static string CurrencySpritePath(int itemID)
        {
            return LoadSpriteImageName(itemID);
        }

        /// <summary>
        /// The currency a currency-giving item grants: its first attribute's val2 (1 crowns, 2
        /// coins); 0 when it has no attributes.
        /// </summary>
        public static int CurrencyType(int itemID)
        {
            List<GSItemAttributes> attributes = GetItemAttributes(itemID);
            return attributes.Count > 0 ? attributes[0].val2 : 0;
        }

        /// <summary>
        /// The amount a currency-giving item grants: the sum of its attributes' val1.
        /// </summary>
        public static int CurrencyAmount(int itemID)
        {
            int amount = 0;
            foreach (GSItemAttributes attribute in GetItemAttributes(itemID))
            {
                amount += attribute.val1;
            }
            return amount;
        }

        public static void Reset()
        {
            s_Items = null;
            s_Attributes = null;
        }
    }
}
