using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scrolling list built from data entries (ScrollBox2DataSource). Each shown entry gets one row
/// made from the prefab; the row's component of the entry's ListItemType is set up with the entry
/// (ScrollBox2ListItem). A filter hides the entries it rejects.
/// </summary>
public class ScrollBox2 : MonoBehaviour
{
    [SerializeField] private RectTransform m_Content;

    private List<ScrollBox2DataSource> m_Items = new List<ScrollBox2DataSource>();
    private List<GameObject> m_Rows = new List<GameObject>();
    private GameObject m_Prefab;
    private Func<ScrollBox2DataSource, bool> m_Filter;

    /// <summary>
    /// Without append, the new entries replace the current ones.
    /// </summary>
    public void AddItems<T>(List<T> items, GameObject prefab, bool append) where T : ScrollBox2DataSource
    {
        if (!append)
        {
            m_Items.Clear();
        }
        foreach (T item in items)
        {
            m_Items.Add(item);
        }
        m_Prefab = prefab;
        Rebuild();
    }

    public void ApplyFilter(Func<ScrollBox2DataSource, bool> filter)
    {
        m_Filter = filter;
        Rebuild();
    }

    public void ClearFilter()
    {
        m_Filter = null;
        Rebuild();
    }

    /// <summary>
    /// The first entry of type T that matches, shown or not; default when none does.
    /// </summary>
    public T Find<T>(Predicate<T> match) where T : ScrollBox2DataSource
    {
        foreach (ScrollBox2DataSource item in m_Items)
        {
            if (item is T && match((T)item))
            {
                return (T)item;
            }
        }
        return default(T);
    }

    /// <summary>
    /// The first shown row whose T component matches, or null.
    /// </summary>
    public T FindListItem<T>(Predicate<T> match) where T : Component
    {
        foreach (GameObject row in m_Rows)
        {
            T listItem = row.GetComponent<T>();
            if (listItem != null && match(listItem))
            {
                return listItem;
            }
        }
        return null;
    }

    private void Rebuild()
    {
        foreach (GameObject row in m_Rows)
        {
            Destroy(row);
        }
        m_Rows.Clear();

        if (m_Prefab == null)
        {
            return;
        }

        Transform parent = m_Content != null ? m_Content : transform;
        foreach (ScrollBox2DataSource item in m_Items)
        {
            if (m_Filter != null && !m_Filter(item))
            {
                continue;
            }

            GameObject row = Instantiate(m_Prefab);
            row.transform.SetParent(parent, false);
            row.SetActive(true);
            m_Rows.Add(row);

            Component listItem = row.GetComponent(item.ListItemType());
            if (listItem == null)
            {
                Debug.LogError("ScrollBox2: the row prefab has no " + item.ListItemType());
                continue;
            }
            Type listItemInterface = typeof(ScrollBox2ListItem<>).MakeGenericType(item.GetType());
            listItemInterface.GetMethod("Setup").Invoke(listItem, new object[] { item });
        }
    }
}
