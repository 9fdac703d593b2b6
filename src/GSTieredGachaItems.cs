using System.Collections.Generic;

/// <summary>
/// One prize of a card-pick (tiered gacha) event: quantity cards of item_id, each costing
/// item_required_quantity of the item item_required_id.
/// </summary>
[System.Serializable]
public class GSTieredGachaItems : GSStaticData<GSTieredGachaItems>
{
    public string event_id;
    public int item_id;
    public int quantity;
    public int item_required_id;
    public int item_required_quantity;

    /// <summary>
    /// The prizes of the event in table order, or null when it has none.
    /// </summary>
    public static List<GSTieredGachaItems> ByEventId(string eventID)
    {
        if (data == null)
        {
            return null;
        }

        List<GSTieredGachaItems> result = null;
        foreach (GSTieredGachaItems row in data.Values)
        {
            if (row.event_id == eventID)
            {
                if (result == null)
                {
                    result = new List<GSTieredGachaItems>();
                }
                result.Add(row);
            }
        }
        return result;
    }

    /// <summary>
    /// Sprite name of the resource that pays for a card.
    /// </summary>
    public string GetIcon()
    {
        return DB.ItemDB.LoadSpriteImageName(item_required_id);
    }

    /// <summary>
    /// Points the tooltip at the resource that pays for a card.
    /// </summary>
    public void SetTooltip(TooltipButton tooltip)
    {
        tooltip.GenerateFromItem(DB.ItemDB.GetItem(item_required_id));
    }

    /// <summary>
    /// How many of the paying resource the current user holds.
    /// </summary>
    public int GetOwnedAmount()
    {
        int amount = 0;
        if (BlitzHelper.currentUser != null)
        {
            BlitzHelper.currentUser.items.TryGetValue(item_required_id, out amount);
        }
        return amount;
    }
}
