using UnityEngine;

/// <summary>
/// Quality level per device model. A device model without a row gets the default level.
/// </summary>
public class GSQuality : GSStaticData<GSQuality>
{
    public const int DEFAULT_QUALITY_LEVEL = 1;

    public int quality;

    public static int GetDeviceQuality(out string reason)
    {
        GSQuality row = ByID(SystemInfo.deviceModel);
        if (row != null)
        {
            reason = "Quality set by the row for device model \"" + SystemInfo.deviceModel + "\".";
            return row.quality;
        }
        reason = "No quality row for device model \"" + SystemInfo.deviceModel + "\"; default used.";
        return DEFAULT_QUALITY_LEVEL;
    }
}
