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
    public const string BINDATA_BUNDLE = "bindata";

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
    private static Dictionary<string, T> s_Data;

    /// <summary>
    /// The rows keyed by id, in the order of the text. Read first, the table loads from the bindata
    /// bundle; null while that bundle is not loaded.
    /// </summary>
    public static Dictionary<string, T> data
    {
        get
        {
            EnsureLoadedFromBinary();
            return s_Data;
        }
    }

    private static readonly Action s_Clear = Clear;

    /// <summary>
    /// True once the table is loaded; reading it does not load it.
    /// </summary>
    public static bool IsLoaded
    {
        get { return s_Data != null; }
    }

    public static string tableName
    {
        get { return typeof(T).Name; }
    }

    public static T ByID(string id)
    {
        T row;
        if (id == null || data == null || !data.TryGetValue(id, out row))
        {
            return default(T);
        }
        return row;
    }

    public static bool IDExists(string id)
    {
        return id != null && data != null && data.ContainsKey(id);
    }

    /// <summary>
    /// Makes sure the table is loaded. Its text is the TextAsset named tableName in the bindata
    /// bundle. While that bundle is not loaded the table stays unloaded; a table the bundle lacks
    /// loads empty, with a warning.
    /// </summary>
    public static void EnsureLoadedFromBinary()
    {
        if (s_Data != null)
        {
            return;
        }
        UnityEngine.AssetBundle bindata = Core.ABMs.GetLoadedBundle(BINDATA_BUNDLE);
        if (bindata == null)
        {
            return;
        }
        UnityEngine.TextAsset text = bindata.Contains(tableName) ? bindata.LoadAsset(tableName, typeof(UnityEngine.TextAsset)) as UnityEngine.TextAsset : null;
        if (text == null)
        {
            UnityEngine.Debug.LogWarning("GSStaticData: the " + BINDATA_BUNDLE + " bundle has no table " + tableName + "; it is empty");
            LoadFromText("[]");
            return;
        }
        LoadFromText(text.text);
    }

    /// <summary>
    /// Loads the table from JSON text, replacing any rows loaded before, then calls PostRuntimeFill on
    /// every row.
    /// </summary>
    public static void LoadFromText(string json)
    {
        if (s_Data != null)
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

        s_Data = rows;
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
        s_Data = null;
    }
}
