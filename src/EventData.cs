using Newtonsoft.Json.Linq;

/// <summary>
/// Event settings sent with the login reply, kept as the JSON the server sent.
/// </summary>
public class EventData
{
    public JObject events;
}
