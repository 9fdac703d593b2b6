using System.Collections.Generic;

/// <summary>
/// The player's progress in a tiered gacha event: boxes opened, and the card positions bought.
/// </summary>
public class TieredGachaProgress
{
    public int num_completed;
    public List<int> positions;
}
