using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The static tables as a whole: LoadAll reads every table from the bindata bundle, so that
/// they stay loaded when the bundles are unloaded between scenes; Reset drops them all, so that they
/// are loaded again on the next start.
/// </summary>
public static class GSStaticDataManager
{
    public static void Reset()
    {
        GSStaticData.ClearAllTables();
    }

    /// <summary>
    /// Loads every table class from the loaded bindata bundle; a table the bundle lacks loads
    /// empty, and the missing ones are named in one warning. Returns how many tables were read.
    /// </summary>
    public static int LoadAll()
    {
        AssetBundle bindata = Core.ABMs.GetLoadedBundle(GSStaticData.BINDATA_BUNDLE);
        if (bindata == null)
        {
            Debug.LogError("GSStaticDataManager.LoadAll: the " + GSStaticData.BINDATA_BUNDLE + " bundle is not loaded");
            return 0;
        }
        int count = 0;
        List<string> missing = new List<string>();
        foreach (Type row in TableTypes())
        {
            Type table = typeof(GSStaticData<>).MakeGenericType(row);
            try
            {
                if (bindata.Contains(row.Name))
                {
                    table.GetMethod("EnsureLoadedFromBinary").Invoke(null, null);
                    count++;
                }
                else if (!(bool)table.GetProperty("IsLoaded").GetValue(null))
                {
                    table.GetMethod("LoadFromText").Invoke(null, new object[] { "[]" });
                    missing.Add(row.Name);
                }
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                Debug.LogError("GSStaticDataManager.LoadAll: table " + row.Name + " could not be read: " + e.InnerException.Message);
            }
        }
        if (missing.Count > 0)
        {
            missing.Sort(StringComparer.Ordinal);
            Debug.LogWarning("GSStaticDataManager.LoadAll: no data for " + string.Join(", ", missing) + "; these tables are empty");
        }
        return count;
    }

    // The row type T of every GSStaticData<T> that a class of the game derives from.
    private static HashSet<Type> TableTypes()
    {
        HashSet<Type> rows = new HashSet<Type>();
        foreach (Type type in typeof(GSStaticData).Assembly.GetTypes())
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(GSStaticData<>) && !t.ContainsGenericParameters && !t.GetGenericArguments()[0].IsAbstract)
                {
                    rows.Add(t.GetGenericArguments()[0]);
                }
            }
        }
        return rows;
    }
}
