/// <summary>
/// Loads and unloads the model bundles of the battle's characters.
/// </summary>
public class CharLoader
{
    public void Initialize()
    {
    }

    public void DownloadSingleCharacter(Character character)
    {
        CharABM.Get().LoadBundle(character.resourceName);
    }

    public void Unload(BattleCharacter battleCharacter)
    {
    }
}
