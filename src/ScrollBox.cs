/*
 * A scrolling list of UI items kept under one content transform.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list that owns its items: it parents and records each one added, and Clear destroys them all
/// and empties the list.
/// </summary>
public class ScrollBox : MonoBehaviour
{
    [SerializeField] private RectTransform m_Content;

    private readonly List<RectTransform> m_Items = new List<RectTransform>();

    public void AddItem(RectTransform item)
    {
        // Items go under m_Content when it is set, or else under this object; false keeps each
        // item's local layout instead of its world position.
        item.SetParent(m_Content != null ? m_Content : transform, false);
        m_Items.Add(item);
    }

    public RectTransform GetItem(int index)
    {
        return m_Items[index];
    }

    public int GetCount()
    {
        return m_Items.Count;
    }

    /// <summary>
    /// Destroys every item.
    /// </summary>
    public void Clear()
    {
        foreach (RectTransform item in m_Items)
        {
            // An item destroyed elsewhere compares equal to null in Unity and is skipped here. The
            // list is emptied afterwards either way.
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }
        m_Items.Clear();
    }
}
