using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One reward of a horizontal reward list (leaderboard rows): icon, amount and tooltip.
/// </summary>
public class listItem_HorizontalReward : MonoBehaviour
{
    private const string PREFAB_PATH = "UI/listItem_HorizontalReward";

    [SerializeField] private SpriteSwapper m_Icon;
    [SerializeField] private Text m_QuantityText;
    [SerializeField] private TooltipButton m_Tooltip;

    /// <summary>
    /// Adds one entry under parent for each item the reward item grants (DB.CraftingDB flattens a
    /// bundle into its items), amounts multiplied by quantity. A null item adds nothing.
    /// </summary>
    public static void CreateRewardItems(GSItem item, int quantity, Transform parent)
    {
        if (item == null)
        {
            return;
        }

        listItem_HorizontalReward prefab = Resources.Load<listItem_HorizontalReward>(PREFAB_PATH);
        List<DB.CraftingDB.QuantityChanceItem> rewards = DB.CraftingDB.FlattenItemQC(item.ID);
        foreach (DB.CraftingDB.QuantityChanceItem reward in rewards)
        {
            listItem_HorizontalReward entry = Instantiate(prefab);
            entry.transform.SetParent(parent, false);
            entry.Setup(reward.item, reward.minQuantity * quantity, reward.maxQuantity * quantity);
        }
    }

    public void Setup(GSItem item, int minQuantity, int maxQuantity)
    {
        m_Icon.SetSprite(DB.ItemDB.LoadSpriteImageName(item.ID));
        m_QuantityText.text = minQuantity == maxQuantity
            ? string.Format("x{0}", minQuantity)
            : string.Format("x{0}-{1}", minQuantity, maxQuantity);
        m_Tooltip.GenerateFromItem(item);
    }
}
