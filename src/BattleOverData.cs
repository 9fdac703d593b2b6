using System.Collections.Generic;
using ServerObjects;

/// <summary>
/// What the last battle gave: the items and currencies from its battle-over reply, for the results
/// screens.
/// </summary>
public static class BattleOverData
{
    public static List<itemsAddedObj> itemsGained = new List<itemsAddedObj>();
    public static currAddedObj[] currencyGained;

    public static void AddItemsFromResponse(ServerObj_Response response)
    {
        if (response != null && response.itemsAdded != null)
        {
            itemsGained.AddRange(response.itemsAdded);
        }
    }

    public static void Clear()
    {
        itemsGained.Clear();
        currencyGained = null;
    }
}
