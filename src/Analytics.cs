using System.Collections.Generic;

/// <summary>
/// The analytics service's client: attributes sent along with every event. Nothing leaves this
/// machine.
/// </summary>
public class Analytics
{
    private static Analytics s_Instance;

    private readonly Dictionary<string, object> m_CommonAttributes = new Dictionary<string, object>();

    public static Analytics Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new Analytics();
            }
            return s_Instance;
        }
    }

    public void UpdateCommonAttribute(string name, object value)
    {
        m_CommonAttributes[name] = value;
    }
}
