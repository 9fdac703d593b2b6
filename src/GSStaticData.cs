using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Base of every row of a static game table. Rows are read from JSON text, keyed by their id.
/// Every loaded table registers here so that GSStaticDataManager can drop them all at once.
/// </summary>
public abstract class GSStaticData
{
    [JsonProperty("id")]
    public string id;

    private static readonly List<Action> s_ClearActions = new List<Action>();

    /// <summary>
    /// Called on every row once the whole table is loaded.
    /// </summary>
    public virtual void PostRuntimeFill()
    {
    }

    /// <summary>
    /// Drops lookups that a subclass built from the table; called before the table is reloaded or
    /// cleared.
    /// </summary>
    protected virtual void OnClearStaticCache()
    {
    }

    protected static void RegisterTable(Action clear)
    {
        if (!s_ClearActions.Contains(clear))
        {
            s_ClearActions.Add(clear);
        }
    }

    /// <summary>
    /// Clears every table loaded so far.
    /// </summary>
    public static void ClearAllTables()
    {
        foreach (Action clear in s_ClearActions.ToArray())
        {
            clear();
        }
    }

    internal void ClearStaticCache()
    {
        OnClearStaticCache();
    }
}

/// <summary>
/// A static table whose rows are of type T. The rows come as JSON text: either an array of rows or an
/// object mapping each id to its row (a row without an id takes its key).
/// </summary>
public class GSStaticData<T> : GSStaticData
{
    /// <summary>
    /// The rows keyed by id, in the order of the text. Null until the table is loaded.
    /// </summary>
    public static Dictionary<string, T> data;

    private static readonly Action s_Clear = Clear;

    public static string tableName
    {
        get { return typeof(T).Name; }
    }

    public static T ByID(string id)
    {
        T row;
        if (data == null || id == null || !data.TryGetValue(id, out row))
        {
            return default(T);
        }
        return row;
    }

    public static bool IDExists(string id)
    {
        return data != null && id != null && data.ContainsKey(id);
    }

    /// <summary>
    /// Makes sure the table is loaded. In the game its text comes from the bindata asset bundle.
    /// </summary>
    public static void EnsureLoadedFromBinary()
    {
        if (data == null)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Loads the table from JSON text, replacing any rows loaded before, then calls PostRuntimeFill on
    /// every row.
    /// </summary>
    public static void LoadFromText(string json)
    {
        if (data != null)
        {
            Clear();
        }

        Dictionary<string, T> rows = new Dictionary<string, T>();
        JToken root = JToken.Parse(json);
        if (root.Type == JTokenType.Array)
        {
            foreach (JToken item in root)
            {
                T row = item.ToObject<T>();
                rows[((GSStaticData)(object)row).id] = row;
            }
        }
        else
        {
            foreach (JProperty property in ((JObject)root).Properties())
            {
                T row = property.Value.ToObject<T>();
                GSStaticData staticRow = (GSStaticData)(object)row;
                if (staticRow.id == null)
                {
                    staticRow.id = property.Name;
                }
                rows[staticRow.id] = row;
            }
        }

        data = rows;
        RegisterTable(s_Clear);
        foreach (T row in rows.Values)
        {
            ((GSStaticData)(object)row).PostRuntimeFill();
        }
    }

    /// <summary>
    /// Drops the rows and the subclass's cached lookups.
    /// </summary>
    public static void Clear()
    {
        GSStaticData row = (GSStaticData)Activator.CreateInstance(typeof(T), true);
        row.ClearStaticCache();
        data = null;
    }
}
