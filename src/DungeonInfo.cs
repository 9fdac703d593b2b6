using Newtonsoft.Json.Linq;

/// <summary>
/// The player's draft dungeon run from the login reply, kept as the JSON the server sent.
/// </summary>
public class DungeonInfo
{
    public int battleIndex;
    public JArray draft;
    // The run's battles in order; the run fights battleIDs[battleIndex], from the first again after the last.
    public int[] battleIDs;
}
