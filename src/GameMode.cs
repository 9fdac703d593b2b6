/// <summary>
/// The kind of battle being played.
/// </summary>
public enum GameMode
{
    Campaign,
    PVP,
    DraftDungeon,
    Tournament
}
