/// <summary>
/// Names shown on hero detail screens.
/// </summary>
public static class CharacterDetailMenu
{
    /// <summary>
    /// The hero's display name and name, e.g. "Valiant Knight"; empty for an unknown hero.
    /// </summary>
    public static string GetName(string characterID)
    {
        GSCharacter character = GSCharacter.ByID(characterID);
        return character != null ? character.localizedDisplayName + " " + character.localizedName : Core.Str.EMPTY;
    }
}
