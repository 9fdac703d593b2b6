using Newtonsoft.Json.Linq;

/// <summary>
/// The player's draft dungeon run from the login reply, kept as the JSON the server sent.
/// </summary>
public class DungeonInfo
{
    public int battleIndex;
    public JArray draft;
}
