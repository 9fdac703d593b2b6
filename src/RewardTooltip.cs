using System.Collections.Generic;
using DB;
using UnityEngine;

/// <summary>
/// A tooltip that previews the rewards an action can give: each item with its quantity and chance.
/// </summary>
public class RewardTooltip : MonoBehaviour
{
    /// <summary>
    /// The menu the tooltip is opened from.
    /// </summary>
    public enum InMenu
    {
        SideQuests
    }

    private static RewardTooltip s_Instance;

    private List<CraftingDB.QuantityChanceItem> m_Items = new List<CraftingDB.QuantityChanceItem>();

    private InMenu m_Menu;

    /// <summary>
    /// The shared reward tooltip.
    /// </summary>
    public static RewardTooltip Get()
    {
        if (s_Instance == null)
        {
            s_Instance = new GameObject("RewardTooltip").AddComponent<RewardTooltip>();
        }
        return s_Instance;
    }

    /// <summary>
    /// The rewards the open tooltip shows.
    /// </summary>
    public List<CraftingDB.QuantityChanceItem> Items
    {
        get { return m_Items; }
    }

    public void OpenTooltip(List<CraftingDB.QuantityChanceItem> items, InMenu menu)
    {
        m_Items = new List<CraftingDB.QuantityChanceItem>(items);
        m_Menu = menu;
        gameObject.SetActive(true);
    }

    public void CloseTooltip()
    {
        m_Items.Clear();
        gameObject.SetActive(false);
    }
}
