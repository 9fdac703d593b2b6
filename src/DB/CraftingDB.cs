using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// Crafting recipes (GSCraftingRequirement rows by crafting ID) and item contents: an item
    /// with CraftingResult rows opens into those items, which may open further.
    /// </summary>
    public static class CraftingDB
    {
        /// <summary>
        /// Requirement type of an item cost: reqKey is the item ID, reqVal the quantity.
        /// </summary>
        public const int REQUIREMENT_TYPE_ITEM = 1;
        /// <summary>
        /// Requirement type of a currency cost: reqKey is the currency (1 crowns, 2 coins), reqVal
        /// the amount.
        /// </summary>
        public const int REQUIREMENT_TYPE_CURRENCY = 2;

        /// <summary>
        /// One item that opening itemID gives, in a quantity range.
        /// </summary>
        [System.Serializable]
        public class CraftingResult : GSStaticData<CraftingResult>
        {
            public int itemID;
            public int resultItemID;
            public int minQuantity;
            public int maxQuantity;
        }

        public class QuantityChanceItem
        {
            public GSItem item;
            public int minQuantity;
            public int maxQuantity;
        }

        public class CurrencyCost
        {
            public int type;
            public int amount;
        }

        public class CraftCosts
        {
            /// <summary>The recipe's first currency cost; type 0 and amount 0 when it costs no currency
            /// (ShopPurchaseManager reads it for every recipe).</summary>
            public CurrencyCost firstCurrencyCost = new CurrencyCost();
            public List<CurrencyCost> currencyCosts = new List<CurrencyCost>();
            /// <summary>Item ID to quantity.</summary>
            public Dictionary<int, int> itemCosts = new Dictionary<int, int>();
        }

        private static Dictionary<int, List<GSCraftingRequirement>> s_Requirements;
        private static Dictionary<int, List<CraftingResult>> s_Results;

        public static void init()
        {
            Reset();
            s_Requirements = new Dictionary<int, List<GSCraftingRequirement>>();
            foreach (GSCraftingRequirement requirement in GSStaticData<GSCraftingRequirement>.data.Values)
            {
                if (!s_Requirements.ContainsKey(requirement.craftingID))
                {
                    s_Requirements[requirement.craftingID] = new List<GSCraftingRequirement>();
                }
                s_Requirements[requirement.craftingID].Add(requirement);
            }
            s_Results = new Dictionary<int, List<CraftingResult>>();
            foreach (CraftingResult result in GSStaticData<CraftingResult>.data.Values)
            {
                if (!s_Results.ContainsKey(result.itemID))
                {
                    s_Results[result.itemID] = new List<CraftingResult>();
                }
                s_Results[result.itemID].Add(result);
            }
        }

        public static void Reset()
        {
            s_Requirements = null;
            s_Results = null;
        }

        /// <summary>
        /// The recipe's requirements; null for an unknown recipe.
        /// </summary>
        public static List<GSCraftingRequirement> GetCraftingRequirement(int craftingID)
        {
            if (s_Requirements == null)
            {
                init();
            }
            List<GSCraftingRequirement> requirements;
            return s_Requirements.TryGetValue(craftingID, out requirements) ? requirements : null;
        }

        /// <summary>
        /// The items that opening the item finally gives, with their quantity ranges multiplied
        /// through nested contents. An item with no contents gives itself once; an unknown item
        /// gives nothing.
        /// </summary>
        public static List<QuantityChanceItem> FlattenItemQC(int itemID)
        {
            List<QuantityChanceItem> items = new List<QuantityChanceItem>();
            FlattenInto(itemID, 1, 1, items, 0);
            return items;
        }

        /// <summary>
        /// The items that opening the item finally gives, each repeated by its minimum quantity.
        /// </summary>
        public static List<GSItem> FlattenItem(int itemID)
        {
            List<GSItem> items = new List<GSItem>();
            foreach (QuantityChanceItem qc in FlattenItemQC(itemID))
            {
                for (int i = 0; i < qc.minQuantity; i++)
                {
                    items.Add(qc.item);
                }
            }
            return items;
        }

        private static void FlattenInto(int itemID, int min, int max, List<QuantityChanceItem> items, int depth)
        {
            if (s_Results == null)
            {
                init();
            }
            List<CraftingResult> results;
            // Contents nest only a few levels; the depth cap stops a table loop.
            if (depth < 8 && s_Results.TryGetValue(itemID, out results))
            {
                foreach (CraftingResult result in results)
                {
                    FlattenInto(result.resultItemID, min * result.minQuantity, max * result.maxQuantity, items, depth + 1);
                }
                return;
            }
            GSItem item = ItemDB.GetItem(itemID);
            if (item == null)
            {
                return;
            }
            QuantityChanceItem qc = new QuantityChanceItem();
            qc.item = item;
            qc.minQuantity = min;
            qc.maxQuantity = max;
            items.Add(qc);
        }
    }
}
