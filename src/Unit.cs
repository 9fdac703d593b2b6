using System.Collections.Generic;

/// <summary>
/// One hero as the server stores it.
/// </summary>
public class Unit
{
    public int classID;
    public int exp;
    public int rank;
    public Dictionary<int, int> unitKeys;
}
