using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One asset bundle to fetch at start: which ABM (directory) holds it and whether the game waits for
/// it. The queue runs in id order (numeric ids by value).
/// </summary>
public class GSDownloadQueue : GSStaticData<GSDownloadQueue>
{
    public string directory;
    public string assetbundle;
    public bool required;

    public static List<GSDownloadQueue> sortedDownloadQueue()
    {
        if (data == null)
        {
            return new List<GSDownloadQueue>();
        }
        return data.Values.OrderBy(x => SortKey(x.id)).ThenBy(x => x.id, System.StringComparer.Ordinal).ToList();
    }

    private static long SortKey(string id)
    {
        long number;
        return long.TryParse(id, out number) ? number : long.MaxValue;
    }
}
