using System.Globalization;

/// <summary>
/// The game's tuning values: one row per named property, its value kept as text and read as the type
/// the caller asks for. An unknown id reads as 0 or null.
/// </summary>
public class GSProperties : GSStaticData<GSProperties>
{
    public string value;

    public static int ByIdAsInt(string id)
    {
        GSProperties property = ByID(id);
        if (property == null || property.value == null)
        {
            return 0;
        }
        int result;
        if (int.TryParse(property.value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
        {
            return result;
        }
        return (int)ByIdAsFloat(id);
    }

    public static float ByIdAsFloat(string id)
    {
        GSProperties property = ByID(id);
        float result;
        if (property == null || !float.TryParse(property.value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
        {
            return 0f;
        }
        return result;
    }

    public static string ByIdAsString(string id)
    {
        GSProperties property = ByID(id);
        return property != null ? property.value : null;
    }
}
